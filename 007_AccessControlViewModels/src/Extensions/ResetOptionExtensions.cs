using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Models.Abstractions;
using AccessControl.Resources.Scanning;

namespace AccessControl.ViewModels.Extensions;

public static class ResetOptionExtensions
{
    public static string GetDisplayText(this IResetOption resetOption)
    {
        // A null option returns the localized no-reset text instead of throwing.
        if (resetOption == null)
        {
            return ScanningHub.BarcodeSettings_NoResetWithoutArea;
        }

        var text = string.Empty;

        // Any other increment type leaves the text empty, so the result can start with a space.
        switch (resetOption.IncrementType)
        {
            case IncrementType.Increment:
                text = $"+{resetOption.IncrementAmount}";
                break;
            case IncrementType.Decrement:
                text = $"-{resetOption.IncrementAmount}";
                break;
            case IncrementType.SetTo:
                text = $"{ScanningHub.BarcodeSettings_ResetOption_SetTo} {resetOption.IncrementAmount}";
                break;
        }

        // Specific resets name a point in time. Every other reset type is described by its
        // frequency, e.g. Increment 2 with Daily gives "+2" followed by the localized daily text.
        if (resetOption.ResetType == ResetType.Specific)
        {
            text = $"{text} {ScanningHub.BarcodeSettings_ResetOption_At} {resetOption.From}";
        }
        else
        {
            switch (resetOption.FrequencyType)
            {
                case FrequencyType.Daily:
                    text += " " + ScanningHub.BarcodeSettings_ResetOption_Daily;
                    break;
                case FrequencyType.Weekly:
                    text += " " + ScanningHub.BarcodeSettings_ResetOption_Weekly;
                    break;
                case FrequencyType.EveryMins:
                    text = $"{text} {ScanningHub.BarcodeSettings_ResetOption_Every} {resetOption.FrequencyMins} {ScanningHub.BarcodeSettings_ResetOption_Minutes}";
                    break;
            }
        }

        return text;
    }
}
