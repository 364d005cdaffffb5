/*
 * Flat record of one scan for display; EventId is nullable, so a scan need not name an event.
 */
using DorvoTia.Scanning.Models;


namespace AccessControl.Core.Models;

public class Scan
{
    public long? EventId { get; set; }
    public string AreaName { get; set; }
    public string EntranceName { get; set; }
    public string DeviceDisplay { get; set; }
    public string ActionText { get; set; }
    public string Barcode { get; set; }
    public DateTime ScanDate { get; set; }
    public ScanResultType ScanResultType { get; set; }
}
