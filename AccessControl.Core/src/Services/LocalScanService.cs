/*
 * Records barcode scans and reads back scan history for an access-control device. AddScanAsync
 * finds the barcode rows for a code, runs them through the scan validator via EvaluateScanAsync,
 * and stores a Scan row with the caller's assigned device and a display name. It turns the
 * validator's state into a ScanResult. GetLastScansAsync filters, deduplicates and pages stored
 * scans. For each scan that is not an unknown barcode it calls CalculateMaxScansAsync, which
 * replays that code's scans up to the row's time through the validator to work out attendance. All
 * database work goes through the one injected AppDbContext.
 */
using AccessControl.Core.Extensions;
using AccessControl.Core.Models;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Resources.Scanning;
using AccessControl.Resources.Services;
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using DorvoTia.Scanning.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using BarcodeScanState = DorvoTia.Scanning.Services.BarcodeScanState;
using Device = AccessControl.Data.Model.Device;
using Error = AccessControl.Resources.Services.Error;
using IScanValidator = DorvoTia.Scanning.Services.IScanValidator;
using ScanResult = AccessControl.Core.Services.ScanResult;
using ScanValidationResult = DorvoTia.Scanning.Services.ScanValidationResult;
using User = AccessControl.Models.User;

namespace AccessControl.Core.Services
{
    /// <summary>
    /// Every dependency is required; each field initialiser below throws ArgumentNullException on
    /// construction if its argument is null.
    /// </summary>
    public class LocalScanService(
        AppDbContext appDbContext,
        IUserProvider userProvider,
        IUserConfigurationService userConfigurationService,
        IDeviceInfoProvider deviceInfoProvider,
        IScanValidator scanValidator,
        IBarcodeService barcodeService,
        DorvoTia.Scanning.Services.IScanningStateProvider scanningStateProvider,
        ILogger<LocalScanService> logger) : ILocalScanService
    {
        private readonly AppDbContext _appDbContext = appDbContext ?? throw new ArgumentNullException(nameof(appDbContext));
        private readonly IUserProvider _userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
        private readonly IUserConfigurationService _userConfigurationService = userConfigurationService ?? throw new ArgumentNullException(nameof(userConfigurationService));
        private readonly IDeviceInfoProvider _deviceInfoProvider = deviceInfoProvider ?? throw new ArgumentNullException(nameof(deviceInfoProvider));
        private readonly IScanValidator _scanValidator = scanValidator ?? throw new ArgumentNullException(nameof(scanValidator));
        private readonly IBarcodeService _barcodeService = barcodeService ?? throw new ArgumentNullException(nameof(barcodeService));
        private readonly DorvoTia.Scanning.Services.IScanningStateProvider _scanningStateProvider = scanningStateProvider ?? throw new ArgumentNullException(nameof(scanningStateProvider));
        private readonly ILogger<LocalScanService> _logger = logger ?? throw new ArgumentNullException(nameof(logger));

        /// <summary>
        /// Validates one scan and always tries to persist it, returning Ok with the validation
        /// outcome or Fail with Scan_UnableToSave if any step throws.
        /// </summary>
        public async Task<Result<ScanResult>> AddScanAsync(
            string barcode,
            long? eventId,
            long? areaId,
            long? entranceId,
            DateTime scannedOn,
            bool passIn,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // Starts as UnknownBarcode and keeps that value when no barcode rows match, so
                // unmatched codes are still saved with that result.
                var result = new ScanResult(DorvoTia.Scanning.Models.ScanResultType.UnknownBarcode);
                var barcodes = new List<Data.Model.Barcode>();
                long? overrideEventId = eventId;

                // Without an event, the code is looked up across all events and the event is taken
                // from the first matching row; with an event, only rows of that event count.
                if (eventId == null)
                {
                    barcodes = await _appDbContext.Barcodes
                        .Where(b => b.Code == barcode)
                        .ToListAsync(cancellationToken);

                    if (barcodes.Count > 0)
                    {
                        overrideEventId = barcodes.First().EventId;
                    }
                }
                else
                {
                    barcodes = await _appDbContext.Barcodes
                        .Where(b => b.Code == barcode && b.EventId == eventId.Value)
                        .ToListAsync(cancellationToken);
                }

                // Validation needs a concrete event, so it runs only when rows matched and an
                // event id was supplied or inferred.
                if (barcodes.Count > 0 && overrideEventId.HasValue)
                {
                    var validationResult = await EvaluateScanAsync(barcode, overrideEventId.Value, areaId, entranceId, passIn ? DorvoTia.Scanning.Models.ScanType.PassIn : DorvoTia.Scanning.Models.ScanType.PassOut, cancellationToken);
                    result.ResultType = validationResult.Item1.ResultType;
                    // Copies the validator's state into a new BarcodeScanState instead of passing
                    // the validator's object through; a null state stays null.
                    result.BarcodeScanState = validationResult.Item1.ScanState == null ? null : new DorvoTia.Scanning.Services.BarcodeScanState
                    {
                        BaseMaxScans = validationResult.Item1.ScanState.BaseMaxScans,
                        CurrentAttendance = validationResult.Item1.ScanState.CurrentAttendance,
                        MaximumScansAllowed = validationResult.Item1.ScanState.MaximumScansAllowed,
                        ResetOptionApplied = validationResult.Item1.ScanState.ResetOptionApplied
                    };
                    result.TicketType = validationResult.Item2;

                    // For results that IsScanLimitResult flags, the caller also gets when and on
                    // which device the code last scanned successfully.
                    if (result.ResultType.IsScanLimitResult())
                    {
                        // Sorting ascending by RecordedDate and taking the last row yields the
                        // latest successful scan of this code; it is filtered only on the code and
                        // result, not on the event.
                        var lastScan = await _appDbContext.Scans
                            .AsNoTracking()
                            .Where(w => w.BarcodeMatched == barcode && w.ScanResultType == DorvoTia.Scanning.Models.ScanResultType.Success.Name)
                            .OrderBy(w => w.RecordedDate)
                            .LastOrDefaultAsync(cancellationToken);

                        if (lastScan != null)
                        {
                            result.LastScannedOnDate = lastScan.RecordedDate;
                            result.LastScannedOnDeviceId = lastScan.DeviceId;
                        }
                    }
                }

                // GetMyDeviceId needs a logged-in user; it is read before the Scan row is built.
                var deviceId = await GetMyDeviceId();
                var device = await _appDbContext.Devices.FirstOrDefaultAsync(cancellationToken);
                // Barcode is null and EventId keeps the caller's value (possibly null) when no
                // rows matched; ScanType and ScanResultType are stored as enumeration names.
                var scan = new Data.Model.Scan
                {
                    Barcode = barcodes.FirstOrDefault(),
                    BarcodeMatched = barcode,
                    ScanType = passIn ? DorvoTia.Scanning.Models.ScanType.PassIn.Name : DorvoTia.Scanning.Models.ScanType.PassOut.Name,
                    RecordedDate = scannedOn,
                    ScanResultType = result.ResultType.Name,
                    EventId = overrideEventId,
                    AreaId = areaId,
                    EntranceId = entranceId,
                    DeviceId = deviceId,
                    DeviceDisplay = GetDeviceDisplayName(device),
                };

                // Add and save happen only after validation, so a validator or lookup failure
                // leaves no Scan row.
                await _appDbContext.Scans.AddAsync(scan, cancellationToken);
                await _appDbContext.SaveChangesAsync(cancellationToken);
                return Result.Ok(result);
            }
            catch (Exception e)
            {
                // Cancellation also lands here, so a cancelled call returns the same failure as a
                // database error.
                _logger.LogError(e, "Unable to save scan");
                return Result.Fail(Error.Scan_UnableToSave);
            }
        }

        /// <summary>
        /// Returns the total number of matching scans before paging, plus the requested page as
        /// display models, newest Id first.
        /// </summary>
        public async Task<(int, IEnumerable<Scan>)> GetLastScansAsync(
            int pageIndex = 0,
            int pageSize = 10,
            string barcode = null,
            bool justMyDevice = false,
            bool includeUnknown = false,
            IReadOnlyCollection<long> eventIds = null,
            long? areaId = null,
            long? entranceId = null,
            DateTime? afterDate = null,
            bool distinctedBarcodes = false,
            bool distinctedEventInBarcode = false,
            CancellationToken cancellationToken = default)
        {
            // Area and Entrance are included so their names can be shown without extra queries;
            // AsNoTracking keeps these read-only rows out of the change tracker.
            IQueryable<Data.Model.Scan> query = _appDbContext.Scans
                .Include(x => x.Area)
                .Include(x => x.Entrance)
                .AsNoTracking();

            if (!string.IsNullOrWhiteSpace(barcode))
            {
                query = query.Where(w => w.BarcodeMatched == barcode);
            }

            // A non-null but empty eventIds matches no rows, while null applies no event filter.
            if (eventIds != null)
            {
                query = query.Where(w => w.EventId != null && eventIds.Contains(w.EventId.Value));
            }

            // Looked up on every call, even when justMyDevice is false, so a logged-in user is
            // always required.
            var deviceId = await GetMyDeviceId();
            if (justMyDevice)
            {
                query = query.Where(w => w.DeviceId == deviceId);
            }

            // Unless unknown scans are wanted, rows without an EventId are dropped.
            if (!includeUnknown)
            {
                query = query.Where(w => w.EventId != null);
            }

            if (afterDate.HasValue)
            {
                query = query.Where(w => w.RecordedDate >= afterDate.Value);
            }

            // Distinct barcodes keep only each barcode's latest scan (per event when asked).
            if (distinctedBarcodes)
            {
                var filtered = query;
                // A row survives when no other filtered row with the same code has a higher Id.
                // Example: ids 5 and 8 for one code leave only 8. With distinctedEventInBarcode
                // and id 5 in event 1, id 8 in event 2, both survive.
                query = filtered.Where(w => !filtered.Any(o => o.BarcodeMatched == w.BarcodeMatched && (!distinctedEventInBarcode || o.EventId == w.EventId) && o.Id > w.Id));
            }

            // The count runs on the same filtered query before paging, so it reports all matches,
            // not just this page.
            var resultsCount = await query.CountAsync(cancellationToken);
            // Example: pageIndex 2 with pageSize 10 skips 20 rows and returns up to 10.
            var result = await query
                .OrderByDescending(w => w.Id)
                .Skip(pageSize * pageIndex)
                .Take(pageSize)
                .ToListAsync(cancellationToken);

            var scans = new List<Scan>();
            foreach (var item in result)
            {
                // Defaults shown when attendance is not recalculated.
                var totalAllowed = 1;
                var currentScansAttendance = 1;

                // Non-unknown rows are recalculated as of their own RecordedDate, so older history
                // rows show the attendance that applied at that time.
                if (item.ScanResultType != DorvoTia.Scanning.Models.ScanResultType.UnknownBarcode.Name)
                {
                    (_, currentScansAttendance, totalAllowed, _) =
                        await CalculateMaxScansAsync(item.BarcodeMatched, item.EventId!.Value, item.AreaId, item.RecordedDate, cancellationToken);
                }
                // Turns the stored name back into the ScanResultType enumeration written by
                // AddScanAsync.
                var scanResultType = DorvoTia.Scanning.Models.Enumeration.FromName<DorvoTia.Scanning.Models.ScanResultType>(item.ScanResultType);
                // Successful rows read as the success text followed by attendance and allowance,
                // e.g. 2 and 3 joined by the ScanHistory_Of resource; others use the type's
                // display string.
                var actionText = scanResultType.IsSuccess ? $"{ScanResultTypeEnumeration.success} ({currentScansAttendance} {ScanningHub.ScanHistory_Of} {totalAllowed})" : scanResultType.TryGetDisplayString();
                scans.Add(new Scan
                {
                    ScanDate = item.RecordedDate,
                    EventId = item.EventId,
                    AreaName = item.Area?.Name,
                    EntranceName = item.Entrance?.Name,
                    DeviceDisplay = item.DeviceDisplay ?? string.Empty,
                    Barcode = item.BarcodeMatched,
                    ScanResultType = scanResultType,
                    ActionText = actionText
                });
            }
            return (resultsCount, scans);
        }

        /// <summary>
        /// Returns the validator's verdict plus the ticket type narrative, which is empty when the
        /// code is unknown or has no ticket type.
        /// </summary>
        public async Task<(ScanValidationResult Result, string barcodeTicketTypeNarrative)> EvaluateScanAsync(
            string code,
            long eventId,
            long? areaId,
            long? entranceId,
            DorvoTia.Scanning.Models.ScanType scanType,
            CancellationToken cancellationToken = default)
        {
            // The validator decides the outcome; this method only adds the narrative.
            var result = await _scanValidator.ValidateAsync(scanType, code, eventId, areaId, entranceId, cancellationToken);
            var narrative = string.Empty;
            // Only known codes get a narrative; the first barcode row with this code is used,
            // whatever its event.
            if (result.ResultType != DorvoTia.Scanning.Models.ScanResultType.UnknownBarcode)
            {
                var bc = await _appDbContext.Barcodes
                    .Include(x => x.TicketType)
                    .FirstOrDefaultAsync(w => w.Code == code, cancellationToken);
                narrative = bc?.TicketType?.Narrative ?? string.Empty;
            }
            
            return (result, narrative);
        }

        /// <summary>
        /// Only scans recorded at or before atTimeOf are counted. For a history row this counts that
        /// scan and any earlier ones.
        /// </summary>
        public async Task<(int BaseMaxScans, int CurrentAttendance, int MaximumScansAllowed, DorvoTia.Scanning.Models.Abstractions.IResetOption ResetOptionApplied)> CalculateMaxScansAsync(
            string barcode,
            long eventId,
            long? areaId,
            DateTime atTimeOf,
            CancellationToken cancellationToken = default)
        {
            // Fetches the barcode and its scans for this event and area; the validator computes
            // the state from both.
            var barcodeItem = await _barcodeService.GetBarcodeAsync(barcode, eventId, cancellationToken);
            // The time cut-off is applied after loading, in memory, on what the state provider
            // returns.
            var allScans = (await _scanningStateProvider.GetScansAsync(barcode, eventId, areaId, cancellationToken))
                .Where(x => x.RecordedDate <= atTimeOf)
                .ToList();

            // Only the four state values are passed on to the caller.
            var scanState = await _scanValidator.GetStateAsync(barcodeItem, allScans, eventId, cancellationToken);
            return (scanState.BaseMaxScans, scanState.CurrentAttendance, scanState.MaximumScansAllowed, scanState.ResetOptionApplied);
        }

        /// <summary>
        /// Dereferences LoggedInUser, so it needs a signed-in user and a stored configuration for
        /// that user.
        /// </summary>
        private async Task<long> GetMyDeviceId()
        {
            User loggedInUser = _userProvider.LoggedInUser;
            var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(loggedInUser.Id);
            return userConfiguration.AssignedDeviceId;
        }

        /// <summary>
        /// Builds the label stored on each scan. Example: Name "Gate A" and number "7" give "Gate A
        /// (See No. :7)", a number alone gives "See No.: 7".
        /// </summary>
        private string GetDeviceDisplayName(Device device)
        {
            if (device == null)
            {
                return string.Empty;
            }
            const string seeNumber = "See No.";
            if (!string.IsNullOrEmpty(device.Name))
            {
                if (!string.IsNullOrEmpty(device.DorvoTiaDeviceNo))
                {
                    return $"{device.Name} ({seeNumber} :{device.DorvoTiaDeviceNo})";
                }
                return device.Name;
            }
            else
            {
                if (!string.IsNullOrEmpty(device.DorvoTiaDeviceNo))
                {
                    return $"{seeNumber}: {device.DorvoTiaDeviceNo}";
                }
                // With neither a name nor a number, the device provider's identifier is used.
                return _deviceInfoProvider.GetDeviceIdentifier();
            }
        }
    }
}
