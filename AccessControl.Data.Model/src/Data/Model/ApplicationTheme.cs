/*
 * Theme choice, with Unspecified as the default zero value.
 */
namespace AccessControl.Data.Model;

public enum ApplicationTheme
{
    Unspecified,
    Light,
    Dark,
}
