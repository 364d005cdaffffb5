/*
 * Two trigger kinds, HARD and SOFT, for the Android scanner code.
 */
namespace AccessControl.Maui.Platforms.Android.Scanning.Zebra;

public enum TriggerType
{
    HARD, SOFT
}
