/*
 * One scan recorded by a device, implementing IScan; the barcode, area, entrance and event links
 * are optional, while the device id always holds a value.
 */
using DorvoTia.Scanning.Models.Abstractions;

namespace AccessControl.Data.Model;

public class Scan : IScan
{
    public int Id { get; set; }

    public long? BarcodeId { get; set; }

    /// <summary>
    /// The empty default keeps the matched text non-null even when BarcodeId is null.
    /// </summary>
    public string BarcodeMatched { get; set; } = string.Empty;

    public long? AreaId { get; set; }

    public long? EntranceId { get; set; }

    public long? EventId { get; set; }

    public long DeviceId { get; set; }

    public string DeviceDisplay { get; set; }

    public DateTime RecordedDate { get; set; }

    public string ScanResultType { get; set; }

    public string? ScanType { get; set; }

    public bool Synced { get; set; }

    public virtual Barcode Barcode { get; set; }

    public virtual Area Area { get; set; }

    public virtual Entrance Entrance { get; set; }

    public virtual Event Event { get; set; }
}
