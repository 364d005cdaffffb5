/*
 * Plain data holders for one scan-history row; the derived type adds an optional event id.
 */
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Scan;

public class ScanHistoryItemViewModelBase
{
    public string Barcode { get; set; }

    public DateTime ScanDate { get; set; }

    public ScanResultType ScanResult { get; set; }

    public string Device { get; set; }

    public string Area { get; set; }

    public string Entrance { get; set; }

    public string ActionText { get; set; }
}

public class ScanHistoryItemViewModel : ScanHistoryItemViewModelBase
{
    public long? EventId { get; set; }

    public bool HasEvent => EventId.HasValue;

    /// <summary>
    /// A missing EventId becomes 0, e.g. ("ABC", null) gives ("ABC", 0); check HasEvent to tell it
    /// apart from a real id.
    /// </summary>
    public (string barcode, long eventId) BarcodeId => (Barcode, EventId ?? default);
}
