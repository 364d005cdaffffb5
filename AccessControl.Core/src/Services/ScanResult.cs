using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Services;
using System;

namespace AccessControl.Core.Services;

/// <summary>
/// Scan result
/// </summary>
public class ScanResult
{
    /// <summary>
    /// Result type
    /// </summary>
    public ScanResultType ResultType { get; set; }
    /// <summary>
    /// Barcode scan state
    /// </summary>
    public BarcodeScanState BarcodeScanState { get; set; }
    /// <summary>
    /// Ticket type
    /// </summary>
    public string TicketType { get; set; }
    /// <summary>
    /// Last scanned device id
    /// </summary>
    public long? LastScannedOnDeviceId { get; set; }
    /// <summary>
    /// Last scanned datetime
    /// </summary>
    public DateTime? LastScannedOnDate { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ScanResult"/> class
    /// </summary>
    /// <param name="scanResultType">Result type</param>
    public ScanResult(ScanResultType scanResultType) {
        // Only the result type is set here; the other properties keep their defaults until
        // assigned, so TicketType and the last-scan values may be null.
        ResultType = scanResultType;
    }
}
