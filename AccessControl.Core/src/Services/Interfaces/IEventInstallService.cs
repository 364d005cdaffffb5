/*
 * Persists downloaded API DTOs, covering event info, ticket types, orders, barcodes, reset
 * options, scans, area configuration and areas, plus unknown-barcode scans.
 */
using FluentResults;
using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.Core.Services.Interfaces;

public interface IEventInstallService
{
    Task<Result> InstallUnknownBarcodeScansAsync(ICollection<ScanDto> scans, CancellationToken cancellationToken = default);
    /// <summary>
    /// The long ID returned here is the eventId type that SaveOrdersAsync and SaveBarcodesAsync
    /// take.
    /// </summary>
    Task<long> SaveEventInfoAsync(EventInfoResponseDto eventDto, CancellationToken cancellationToken = default);
    Task<IEnumerable<string>> SaveTicketTypesAsync(IEnumerable<TicketTypeDto> ticketTypeDtos, CancellationToken cancellationToken = default);
    Task SaveOrdersAsync(long eventId, ICollection<OrderDto> orderDtos, CancellationToken cancellationToken = default);
    /// <summary>
    /// This method needs the string-to-ID map that SaveBarcodesAsync returns, so barcodes must be
    /// saved first; SaveScansAsync takes that map optionally.
    /// </summary>
    Task SaveBarcodeResetOptionsAsync(IEnumerable<BarcodeResetOptionDto> barcodeResetOptionsDto, IDictionary<string, long> barcodeIds, CancellationToken cancellationToken = default);
    Task<IDictionary<string, long>> SaveBarcodesAsync(long eventId, IEnumerable<BarcodeDto> barcodeDtos, CancellationToken cancellationToken = default);
    Task SaveScansAsync(IEnumerable<ScanDto> scanDtos, IDictionary<string, long> barcodeIds = null, CancellationToken cancellationToken = default);
    Task<Result> SaveAreaConfigurationAsync(AreaConfigurationDto areaConfigurationDto, CancellationToken cancellationToken = default);
    Task<Result> SaveAreasAsync(long areaConfigurationId, IEnumerable<AreaDto> areaDtos, CancellationToken cancellationToken = default);
}
