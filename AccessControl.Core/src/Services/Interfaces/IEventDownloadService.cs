/*
 * Fetches an event's data from the API in separate steps. Each step takes the event ID and a
 * DownloadSnapshot, which holds that download's shared DTO, progress plan, page sizes and token.
 * The paged steps for orders, barcodes and scans also take a progress callback that receives a
 * double. Unknown-barcode scans and area data are fetched through their own methods.
 */
using AccessControl.Core.Models;
using FluentResults;
using DorvoTia.ApiClient.AccessControl;
using System.Collections.Generic;

namespace AccessControl.Core.Services.Interfaces
{
    public interface IEventDownloadService
    {
        /// <summary>
        /// These int event IDs match UnknownBarcodeScansSyncError. The resulting ScanDto collection
        /// is the type that IEventInstallService.InstallUnknownBarcodeScansAsync accepts.
        /// </summary>
        Task<Result<ICollection<ScanDto>>> DownloadUnknownBarcodeScansAsync(IEnumerable<int> eventIds, CancellationToken cancellationToken = default);

        /// <summary>
        /// This step and the three below it take no progress callback; only the paged steps further
        /// down report progress.
        /// </summary>
        Task DownloadTotalsAsync(int id, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default);
        Task DownloadEventInfoAsync(int id, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default);
        Task DownloadTicketTypesAsync(int id, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default);
        Task DownloadBarcodeResetOptionsAsync(int id, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default);

        Task DownloadOrdersAsync(int id, Action<double> progressCallback, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default);
        Task DownloadSeeBarcodesAsync(int id, Action<double> progressCallback, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default);
        Task DownloadExternalBarcodesAsync(int id, Action<double> progressCallback, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default);
        /// <summary>
        /// Only the scan step takes an area configuration ID, and it is nullable, so the step can
        /// run without one.
        /// </summary>
        Task DownloadScansAsync(int id, int? areaConfigurationId, Action<double> progressCallback, DownloadSnapshot downloadSnapshot, CancellationToken cancellationToken = default);
        /// <summary>
        /// Runs the steps above for one event, scans aside, reporting progress as it goes.
        /// </summary>
        Task<DownloadedEventDto> DownloadEventAsync(long eventId, ICollection<string> ticketTypes, Action<double> progressCallback, CancellationToken cancellationToken = default);
        /// <summary>
        /// Downloads one event's scans, counting them first.
        /// </summary>
        Task<Result<DownloadedEventDto>> DownloadScansAsync(long eventId, long? areaConfigurationId, bool retry, Action<double> progressCallback, CancellationToken cancellationToken = default);
        /// <summary>
        /// This method returns the DTO directly, while GetAreasAsync wraps its result in a Result.
        /// Their outputs match what IEventInstallService.SaveAreaConfigurationAsync and
        /// SaveAreasAsync take.
        /// </summary>
        Task<AreaConfigurationDto> GetAreaConfigurationAsync(long id, CancellationToken cancellationToken = default);
        Task<Result<ICollection<AreaDto>>> GetAreasAsync(long id, CancellationToken cancellationToken = default);
    }
}
