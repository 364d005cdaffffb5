/*
 * Holds the state of one event download. DownloadedEventDto collects the API results for each
 * category. DownloadSnapshot pairs that DTO with a progress plan, the counts and page sizes, and a
 * cancellation token, and it is handed to each step of IEventDownloadService.
 */
using AccessControl.Core.Services.Interfaces;
using DorvoTia.ApiClient.AccessControl;


namespace AccessControl.Core.Models;

public class DownloadedEventDto
{
    public EventInfoResponseDto EventInfo { get; set; }
    public ICollection<BarcodeDto> SeeBarcodes { get; set; }
    public ICollection<BarcodeDto> ExternalBarcodes { get; set; }
    public ICollection<ScanDto> Scans { get; set; }
    public ICollection<BarcodeResetOptionDto> BarcodesResetOptions { get; set; }
    public ICollection<TicketTypeDto> TicketTypes { get; set; }
    public ICollection<OrderDto> Orders { get; set; }
}

public class DownloadSnapshot
{
    public DownloadedEventDto DownloadedEvent { get; set; }
    /// <summary>
    /// This field and the five increments below match, one for one, the six values that
    /// IPercentageProgressProvider.DecideIncrements returns.
    /// </summary>
    public double StartPercentage { get; set; }
    public double EventMetaDataIncrement { get; set; }
    public double OrderIncrement { get; set; }
    public double SeeBarcodeIncrement { get; set; }
    public double ExternalBarcodeIncrement { get; set; }
    public double ScanIncrement { get; set; }
    public int TotalOrders { get; set; }
    public int OrdersPageSize { get; set; }
    /// <summary>
    /// Here SeeBarcodes is a count used for paging, whereas DownloadedEventDto.SeeBarcodes is the
    /// collection itself; ExternalBarcodes follows the same pattern.
    /// </summary>
    public int SeeBarcodes { get; set; }
    public int SeeBarcodesPageSize { get; set; }
    public int ExternalBarcodes { get; set; }
    public int ExternalBarcodesPageSize { get; set; }
    public int TotalScans { get; set; }
    public int ScansPageSize { get; set; }

    /// <summary>
    /// Cancels the job that owns this snapshot.
    /// </summary>
    public CancellationToken Token { get; set; }
}
