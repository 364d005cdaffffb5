/*
 * Maps a scan mode's numeric id to its localized name: 1 pass in, 2 pass out, 3 passive, 4 view
 * order; any other id gives an empty string.
 */
using AccessControl.Resources.Scanning;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Extensions;

public static class ScanModeExtensions
{
    public static string DisplayName(this ScanMode scanMode)
    {
        switch (scanMode.Id)
        {
            case 1:
                return ScanModeEnumeration.PassIn;
            case 2:
                return ScanModeEnumeration.PassOut;
            case 3:
                return ScanModeEnumeration.Passive;
            case 4:
                return ScanModeEnumeration.ViewOrder;
            default:
                return string.Empty;
        }
    }
}
