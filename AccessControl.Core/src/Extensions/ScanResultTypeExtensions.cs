/*
 * Turns a scan result type into display text, read by reflection from the
 * ScanResultTypeEnumeration property that has the same name.
 */
using AccessControl.Resources.Scanning;
using DorvoTia.Scanning.Models;

namespace AccessControl.Core.Extensions
{
    public static class ScanResultTypeExtensions
    {
        public static string TryGetDisplayString(this ScanResultType scanResultType)
        {
            try
            {
                return typeof(ScanResultTypeEnumeration).GetProperty(scanResultType?.Name).GetValue(null) as string;
            }
            catch (Exception)
            {
                // A null type or a missing property lands here, and returns the raw Name or an
                // empty string.
                return scanResultType?.Name ?? string.Empty;
            }
        }
    }
}
