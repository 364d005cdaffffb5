/*
 * Turns a reset option into one localized line: an increment part (plus, minus or set-to amount)
 * followed by either a once-only time or a repeat frequency.
 */
using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Models.Abstractions;
using AccessControl.Resources.Scanning;

namespace AccessControl.ViewModels.Extensions;

public static class ResetOptionExtensions
{
    public static string GetDisplayText(this IResetOption resetOption)
    {
        // A missing option is described with the localized no-reset text instead of throwing.
        if (resetOption == null)
        {
            return ScanningHub.BarcodeSettings_NoResetWithoutArea;
        }

        // Stays empty when the increment type matches none of the three cases, so any suffix added
        // below then starts with a space.
        var text = string.Empty;

        switch (resetOption.IncrementType)
        {
            case IncrementType.INCREMENT_BY:
                text = $"+{resetOption.IncrementAmount}";
                break;
            case IncrementType.DECREMENT_BY:
                text = $"-{resetOption.IncrementAmount}";
                break;
            case IncrementType.SET_TO:
                text = $"{ScanningHub.BarcodeSettings_ResetOption_SetTo} {resetOption.IncrementAmount}";
                break;
        }

        // Once-only resets name a point in time. Every other reset type is described by its
        // frequency, e.g. Increment 2 with Daily gives "+2" followed by the localized daily text.
        if (resetOption.ResetType == ResetType.ONCE)
        {
            text = $"{text} {ScanningHub.BarcodeSettings_ResetOption_At} {resetOption.From}";
        }
        else
        {
            switch (resetOption.FrequencyType)
            {
                case FrequencyType.DAILY:
                    text += " " + ScanningHub.BarcodeSettings_ResetOption_Daily;
                    break;
                case FrequencyType.WEEKLY:
                    text += " " + ScanningHub.BarcodeSettings_ResetOption_Weekly;
                    break;
                case FrequencyType.CUSTOM:
                    // Example: set to 10, repeating every 30 minutes, gives the set-to text, 10,
                    // the every text, 30 and the minutes text. A frequency type matching no case
                    // leaves only the increment part.
                    text = $"{text} {ScanningHub.BarcodeSettings_ResetOption_Every} {resetOption.FrequencyMins} {ScanningHub.BarcodeSettings_ResetOption_Minutes}";
                    break;
            }
        }

        return text;
    }
}
