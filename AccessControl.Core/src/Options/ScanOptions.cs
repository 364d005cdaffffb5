/*
 * Options carrying a single BarcodeOverride string for scanning.
 */
namespace AccessControl.Core.Options;

public class ScanOptions
{
    public string BarcodeOverride { get; set; }
}
