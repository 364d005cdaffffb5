/*
 * Runs one two-way sync of scan data between the local database and the access-control server. It
 * first sends the device's unsynced scans together with the local area configuration and event
 * ids, and marks those scans synced once the server confirms it saved them. It then writes what
 * the server returned in a fixed order: events, ticket types, areas, orders, barcodes and finally
 * scans. Every step shares one AppDbContext, whose change tracker is cleared at set points. A
 * failing step logs its context and rethrows, which ends the run before the new sync id is stored,
 * so the next run starts again from the previous sync id.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using AccessControl.Models;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using DorvoTia.ApiClient.AccessControl;
using System.Linq.Expressions;
using TicketType = AccessControl.Data.Model.TicketType;

namespace AccessControl.ViewModels.Sync
{
    /// <summary>
    /// The result tuple holds the number of scans received from the server, the number of local
    /// scans confirmed as sent, the number of barcodes in the response and the sync id that was
    /// stored; SyncAsync here either returns a tuple or throws.
    /// </summary>
    public class ScanSyncJob : ISyncJob<(int ScansAdded, int ScansSent, int BarcodesAdded, long NewSyncId)?>
    {
        /// <summary>
        /// One context is used by every step below, so tracked entities left by one step can be
        /// written by a later SaveChangesAsync unless the tracker is cleared in between.
        /// </summary>
        private readonly AppDbContext _appDbContext;
        private readonly IAccessControlApiClient _accessControlApiClient;
        private readonly IUserProvider _userProvider;
        private readonly IUserConfigurationService _userConfigurationService;
        private readonly IScanSyncService _scanSyncService;
        private readonly IMapper _mapper;
        private readonly ILogger<ScanSyncJob> _logger;

        public ScanSyncJob(
            AppDbContext appDbContext,
            IAccessControlApiClient accessControlApiClient,
            IUserProvider userProvider,
            IUserConfigurationService userConfigurationService,
            IScanSyncService scanSyncService,
            IMapper mapper,
            ILogger<ScanSyncJob> logger)
        {
            _appDbContext = appDbContext ?? throw new ArgumentNullException(nameof(appDbContext));
            _accessControlApiClient = accessControlApiClient ?? throw new ArgumentNullException(nameof(accessControlApiClient));
            _userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
            _userConfigurationService = userConfigurationService ?? throw new ArgumentNullException(nameof(userConfigurationService));
            _scanSyncService = scanSyncService ?? throw new ArgumentNullException(nameof(scanSyncService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<(int ScansAdded, int ScansSent, int BarcodesAdded, long NewSyncId)?> SyncAsync(CancellationToken cancellationToken = default)
        {
            // A null id is passed through as the request's SyncId; where a fallback is needed
            // below, it counts as 0.
            var lastSyncId = await _scanSyncService.GetLastServerSyncIdAsync(cancellationToken);
            // The request is kept only to supply device, area configuration and show-code context
            // to error logs; newScans are tracked entities, which lets the synced flag be saved
            // below.
            var (syncRequest, newScans, response) = await SyncScansAsync(lastSyncId, cancellationToken);
            var savedScansCount = 0;
            var sentScansCount = 0;
            var downloadedEventsCount = 0;

            // SentScansSaved is a nullable bool, so both null and false leave the scans unsynced,
            // and they are sent again on the next run.
            if (response.SentScansSaved == true)
            {
                // newScans was loaded without AsNoTracking, so these flag changes are picked up by
                // the SaveChangesAsync that follows.
                foreach (var scan in newScans)
                {
                    scan.Synced = true;
                }

                await _appDbContext.SaveChangesAsync(cancellationToken);
                sentScansCount = newScans.Count;
            }

            bool receivedNewEventInfo = false;
            bool receivedNewScans = false;
            // Detaches the scans saved above and everything else tracked so far, so the later
            // SaveChangesAsync calls in SaveAreas and SaveScans only write what those steps load
            // or add themselves.
            _appDbContext.ChangeTracker.Clear();

            // Each save step follows the same pattern: cancellation passes through unlogged, and
            // any other exception is logged with sync context and then rethrown unchanged.
            if (response.Events?.Any() == true)
            {
                try
                {
                    await SaveEvents(response, cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    LogPotentialDbException(ex, "event", syncRequest.DeviceId, syncRequest.AreaConfiguration?.Id, syncRequest.ShowCodes, lastSyncId, response.MaxSyncId);
                    throw;
                }
            }

            try
            {
                // Ticket types are saved before barcodes; ticket types flagged as deleted are
                // removed later, inside SaveBarcodes.
                await SaveTicketTypes(response, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogPotentialDbException(ex, "ticketTypes", syncRequest.DeviceId, syncRequest.AreaConfiguration?.Id, syncRequest.ShowCodes, lastSyncId, response.MaxSyncId);
                throw;
            }


            // Areas are handled only when this device has a local area configuration and the
            // server sent at least one area for it.
            if (syncRequest.AreaConfiguration?.Id != null && response.AreaConfiguration?.Areas?.Any() == true)
            {
                try
                {
                    await SaveAreas(syncRequest.AreaConfiguration.Id.Value, response, cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    LogPotentialDbException(ex, "areas", syncRequest.DeviceId, syncRequest.AreaConfiguration?.Id, syncRequest.ShowCodes, lastSyncId, response.MaxSyncId);
                    throw;
                }
            }

            try
            {
                // Orders are saved before barcodes, so that new barcodes can resolve order ids
                // that were inserted during this same sync.
                await SaveOrders(response, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogPotentialDbException(ex, "orders", syncRequest.DeviceId, syncRequest.AreaConfiguration?.Id, syncRequest.ShowCodes, lastSyncId, response.MaxSyncId);
                throw;
            }


            try
            {
                // The count is the number of barcodes in the response, including any skipped for
                // having no show code.
                downloadedEventsCount = await SaveBarcodes(response, cancellationToken);
                receivedNewEventInfo = true;
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogPotentialDbException(ex, "barcodes", syncRequest.DeviceId, syncRequest.AreaConfiguration?.Id, syncRequest.ShowCodes, lastSyncId, response.MaxSyncId);
                throw;
            }


            try
            {
                savedScansCount = await SaveScans(response, cancellationToken);
                receivedNewScans = true;
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogPotentialDbException(ex, "scans", syncRequest.DeviceId, syncRequest.AreaConfiguration?.Id, syncRequest.ShowCodes, lastSyncId, response.MaxSyncId);
                throw;
            }

            var newSyncId = 0L;
            // With both flags set, the stored id becomes the server's MaxSyncId, with null stored
            // as 0; otherwise lastSyncId is kept, again with null as 0. Example: lastSyncId 120
            // and MaxSyncId 150 store 150.
            if (receivedNewEventInfo && receivedNewScans)
            {
                newSyncId = response.MaxSyncId ?? 0;
            }
            else
            {
                newSyncId = lastSyncId ?? 0;
            }

            // Persisting the new id is the last step, after all saves have succeeded, so the next
            // request asks only for changes after it.
            await _scanSyncService.SaveLastSyncInfoAsync(newSyncId, downloadedEventsCount, sentScansCount, savedScansCount, cancellationToken);

            return (savedScansCount, sentScansCount, downloadedEventsCount, newSyncId);
        }

        /// <summary>
        /// Logs a save failure, naming the entity kind and giving the sync range from lastSyncId to
        /// maxSyncId; the template placeholder called newSyncId is filled with maxSyncId. When an
        /// area configuration id is present, the message names it; otherwise the message names the
        /// show codes.
        /// </summary>
        private void LogPotentialDbException(Exception ex, string entityName, long? deviceId, long? areaConfigurationId, ICollection<int> showCodes, long? lastSyncId, long? maxSyncId)
        {
            // For EF update failures, the first failing entry's long debug view is attached to the
            // message, so the log shows the entity values that could not be written.
            if (ex is DbUpdateException dbUpdateException)
            {
                try
                {
                    // First() throws when Entries is empty; the empty catch below absorbs that,
                    // and also any error from reading the debug view, so execution falls through
                    // to the plain log message.
                    var entry = dbUpdateException.Entries.First();
                    var debugView = entry.DebugView?.LongView;

                    if (debugView != null)
                    {
                        if (areaConfigurationId != null)
                        {
                            _logger.LogError(
                                exception: dbUpdateException,
                                message: "Error saving " + entityName + " from device {deviceId} from area configuration {areaConfigurationId} from {lastSyncId} to {newSyncId}. Debug info: {debugView}",
                                deviceId,
                                areaConfigurationId,
                                lastSyncId,
                                maxSyncId,
                                debugView
                                );
                        }
                        else
                        {
                            _logger.LogError(
                                exception: dbUpdateException,
                                message: "Error saving " + entityName + " from device {deviceId} for show codes {showCodes} from {lastSyncId} to {newSyncId}. Debug info: {debugView}",
                                deviceId,
                                showCodes,
                                lastSyncId,
                                maxSyncId,
                                debugView
                                );
                        }
                        // Returns here so the failure is not logged a second time by the plain
                        // messages below.
                        return;
                    }
                }
                catch (Exception)
                {
                }
            }

            if (areaConfigurationId != null)
            {
                _logger.LogError(
                    exception: ex,
                    message: "Error saving " + entityName + " from device {deviceId} from area configuration {areaConfigurationId} from {lastSyncId} to {newSyncId}",
                    deviceId,
                    areaConfigurationId,
                    lastSyncId,
                    maxSyncId
                );
            }
            else
            {
                _logger.LogError(
                    exception: ex,
                    message: "Error saving " + entityName + " from device {deviceId} for show codes {showCodes} from {lastSyncId} to {newSyncId}",
                    deviceId,
                    showCodes,
                    lastSyncId,
                    maxSyncId
                );
            }
        }

        /// <summary>
        /// Upserts events keyed by their Code, cast to long, against local Event ids, and returns
        /// how many were inserted.
        /// </summary>
        private async Task<int> SaveEvents(SyncScansResponseDto response, CancellationToken cancellationToken)
        {
            int savedItemsCount = 0;

            if (!(response.Events?.Any() == true))
                return savedItemsCount;

            var idsToUpdate = response.Events.Where(t => t.Code != null).Select(t => (long)t.Code!.Value).ToArray();

            if (idsToUpdate.Any())
            {
                // Existing rows are loaded untracked; SyncEntities maps the DTO values onto these
                // copies and writes them with a bulk update rather than through change tracking.
                var existingItems = await _appDbContext.Events
                    .AsNoTracking()
                    .Where(t => idsToUpdate.Contains(t.Id))
                    .ToDictionaryAsync(t => t.Id, cancellationToken);

                savedItemsCount = await SyncEntities(response.Events, dto => (long)dto.Code!.Value, existingItems, null, true, cancellationToken);
            }

            return savedItemsCount;
        }

        /// <summary>
        /// Reconciles local areas, entrances and entrance restrictions with the server's open areas
        /// for this configuration. Names are updated, rows that are new are inserted, and rows
        /// missing from the download are deleted. A restriction is never updated, only added or
        /// removed. The method returns 0 in every path shown.
        /// </summary>
        private async Task<int> SaveAreas(long areaConfigurationId, SyncScansResponseDto response, CancellationToken cancellationToken)
        {
            int savedItemsCount = 0;

            if (!(response.AreaConfiguration?.Areas?.Any() == true))
                return savedItemsCount;

            var result = (
                areasToAdd: new List<Area>(),
                areasToUpdate: new List<Area>(),
                areasToDelete: new List<Area>()
            );

            var entranceResult = (
                entrancesToAdd: new List<Entrance>(),
                entrancesToUpdate: new List<Entrance>(),
                entrancesToDelete: new List<Entrance>()
            );

            var restrictionResult = (
                restrictionsToAdd: new List<EntranceRestriction>(),
                restrictionsToDelete: new List<EntranceRestriction>()
                );

            // Areas with a DateClosed are left out here, so they also count as missing and fall
            // into the delete lists below.
            var availableAreas = response.AreaConfiguration.Areas.Where(a => a.DateClosed == null).ToArray();

            // Check each available area individually
            foreach (var dto in availableAreas)
            {
                var updatedArea = _mapper.Map<Area>(dto);
                updatedArea.AreaConfigurationId = areaConfigurationId;

                // One query runs per area, per entrance and per restriction; the area lookup is
                // tracked, so the name change made on existingArea is also written by the
                // SaveChangesAsync at the end.
                var existingArea = await _appDbContext.Areas.FirstOrDefaultAsync(a => a.Id == updatedArea.Id, cancellationToken);
                if (existingArea == null)
                {
                    result.areasToAdd.Add(updatedArea);
                    // A new area is inserted with IncludeGraph set, so its mapped entrances and
                    // restrictions go in with it and are not checked one by one.
                    continue;
                }
                else if (existingArea.Name != updatedArea.Name)
                {
                    existingArea.Name = updatedArea.Name;
                    result.areasToUpdate.Add(existingArea);
                }

                foreach (var entranceDto in updatedArea.Entrances)
                {
                    // Entrances are loaded untracked, so a renamed entrance reaches the database
                    // only through the bulk update below.
                    var existingEntrance = await _appDbContext.Entrances.AsNoTracking().FirstOrDefaultAsync(e => e.Id == entranceDto.Id, cancellationToken);
                    if (existingEntrance == null)
                    {
                        entranceResult.entrancesToAdd.Add(entranceDto);
                        continue;
                    }
                    else if (existingEntrance.Name != entranceDto.Name)
                    {
                        existingEntrance.Name = entranceDto.Name;
                        entranceResult.entrancesToUpdate.Add(existingEntrance);
                    }

                    if (entranceDto.Restrictions != null)
                    {
                        foreach (var restrictionDto in entranceDto.Restrictions)
                        {
                            var existingRestriction = await _appDbContext.EntranceRestrictions.FirstOrDefaultAsync(r => r.Id == restrictionDto.Id, cancellationToken);

                            if (existingRestriction == null)
                            {
                                restrictionResult.restrictionsToAdd.Add(restrictionDto);
                            }
                        }
                    }
                }
            }

            // Fetch areas that shouldn't exist according to the download
            var availableAreaIds = availableAreas.Select(s => s.Id).ToArray();
            // Area deletions are limited to this configuration, while the entrance and restriction
            // delete lists below compare against every local row, whatever area it belongs to.
            var areasToDelete = await _appDbContext.Areas.AsNoTracking().Where(a => a.AreaConfigurationId == areaConfigurationId && !availableAreaIds.Contains(a.Id)).ToListAsync(cancellationToken);
            result.areasToDelete = areasToDelete;

            var availableEntranceIds = availableAreas.SelectMany(s => s.Entrances).Select(s => s.Id).ToArray();
            var entrancesToDelete = await _appDbContext.Entrances.AsNoTracking().Where(a => !availableEntranceIds.Contains(a.Id)).ToListAsync(cancellationToken);
            entranceResult.entrancesToDelete = entrancesToDelete;

            var availableRestrictionIds = availableAreas.SelectMany(s => s.Entrances).SelectMany(s => s.Restrictions ?? new List<EntranceRestrictionDto>()).Select(s => s.Id).ToArray();
            var restrictionsToDelete = await _appDbContext.EntranceRestrictions.AsNoTracking().Where(a => !availableRestrictionIds.Contains(a.Id)).ToListAsync(cancellationToken);
            restrictionResult.restrictionsToDelete = restrictionsToDelete;


            if (result.areasToAdd.Any())
            {
                await _appDbContext.BulkInsertAsync(result.areasToAdd, options =>
                {
                    options.InsertKeepIdentity = true;
                    options.AutoMapOutputDirection = false;
                    options.IncludeGraph = true;
                }, cancellationToken);
            }
            if (result.areasToUpdate.Any())
            {
                await _appDbContext.BulkUpdateAsync(result.areasToUpdate, options =>
                {
                    options.AutoMapOutputDirection = false;
                }, cancellationToken);
            }

            if (entranceResult.entrancesToAdd.Any())
            {
                await _appDbContext.BulkInsertAsync(entranceResult.entrancesToAdd, options =>
                {
                    options.InsertKeepIdentity = true;
                    options.AutoMapOutputDirection = false;
                    options.IncludeGraph = true;

                }, cancellationToken);
            }

            if (entranceResult.entrancesToUpdate.Any())
            {
                await _appDbContext.BulkUpdateAsync(entranceResult.entrancesToUpdate, options =>
                {
                    options.AutoMapOutputDirection = false;
                }, cancellationToken);
            }

            if (restrictionResult.restrictionsToAdd.Any())
            {
                await _appDbContext.BulkInsertAsync(restrictionResult.restrictionsToAdd, options =>
                {
                    options.InsertKeepIdentity = true;
                    options.AutoMapOutputDirection = false;
                    options.IncludeGraph = true;
                }, cancellationToken);
            }

            // Restrictions are deleted without regard to pending scans, unlike the entrances and
            // areas below.
            if (restrictionResult.restrictionsToDelete.Any())
            {
                await _appDbContext.BulkDeleteAsync(restrictionResult.restrictionsToDelete, options =>
                {
                    options.AutoMapOutputDirection = false;
                }, cancellationToken);
            }

            // Removals are deferred while any unsynced local scan points at an area or entrance
            // that is about to be deleted. Example: an unsynced scan with AreaId 7, with area 7
            // missing from the download, skips this whole block, including the configuration
            // update.
            if (!_appDbContext.Scans.Any(w => w.Synced == false && (
                (w.AreaId != null && result.areasToDelete.Select(s => s.Id).Contains(w.AreaId.Value))
                || (w.EntranceId != null && entranceResult.entrancesToDelete.Select(s => s.Id).Contains(w.EntranceId.Value))
            )))
            {
                // first delete entrances, only after this areas
                if (entranceResult.entrancesToDelete.Any())
                {
                    await _appDbContext.BulkDeleteAsync(entranceResult.entrancesToDelete, options =>
                    {
                        options.AutoMapOutputDirection = false;
                    }, cancellationToken);
                }

                if (result.areasToDelete.Any())
                {
                    await _appDbContext.BulkDeleteAsync(result.areasToDelete, options =>
                    {
                        options.AutoMapOutputDirection = false;
                    }, cancellationToken);
                }

                // Update the area configuration
                var areaConfiguration = _appDbContext.AreaConfigurations.First(a => a.Id == areaConfigurationId);
                // These changes are made on a tracked entity and are saved by the SaveChangesAsync
                // just below. A null LastModifiedUnixTimeSeconds in the response makes Value
                // throw.
                areaConfiguration.Name = response.AreaConfiguration.Name ?? string.Empty;
                areaConfiguration.LastModifiedUnixTimeSeconds = response.AreaConfiguration.LastModifiedUnixTimeSeconds!.Value;
            }

            await _appDbContext.SaveChangesAsync(cancellationToken);

            return savedItemsCount;
        }

        /// <summary>
        /// Upserts ticket types that have an id and are not flagged as deleted, and returns the
        /// number inserted; ticket types flagged as deleted are removed in
        /// DeleteExternalTicketTypes.
        /// </summary>
        private async Task<int> SaveTicketTypes(SyncScansResponseDto response, CancellationToken cancellationToken)
        {
            int savedItemsCount = 0;

            if (!(response.TicketTypes?.Any() == true))
                return savedItemsCount;

            var notDeletedTicketTypes = response.TicketTypes.Where(t => t.Id != null && t.IsDeleted != true).ToArray();
            var ticketTypeIds = notDeletedTicketTypes.Select(t => t.Id!).ToArray();

            if (ticketTypeIds.Any())
            {
                var existingItems = await _appDbContext.TicketTypes
                    .AsNoTracking()
                    .Where(t => ticketTypeIds.Contains(t.Id))
                    .ToDictionaryAsync(t => t.Id, t => t, cancellationToken);

                // String ids are used as keys, so an existing row is matched to its DTO by equal
                // id.
                savedItemsCount = await SyncEntities(notDeletedTicketTypes, dto => dto.Id, existingItems, null, true, cancellationToken);
            }

            return savedItemsCount;
        }


        /// <summary>
        /// Upserts orders matched by the server's order id (OrderId), not by the local primary key.
        /// </summary>
        private async Task SaveOrders(SyncScansResponseDto response, CancellationToken cancellationToken)
        {
            if (!(response.Orders?.Any() == true))
                return;

            var idsToUpdate = response.Orders.Where(t => t.Id != null).Select(t => t.Id).ToArray();

            // Rows are grouped by OrderId and the first of each group is taken, so local
            // duplicates of one OrderId do not break ToDictionary; only that first row is then
            // updated.
            Dictionary<int, Order> existingOrders = await _appDbContext.Orders
                .AsNoTracking()
                .Where(t => idsToUpdate.Contains(t.OrderId))
                .GroupBy(s => s.OrderId)
                .ToDictionaryAsync(x => x.Key, x => x.First(), cancellationToken);

            // identityInsert is false here, unlike for events and ticket types, so inserted orders
            // do not keep the mapped key values.
            await SyncEntities(response.Orders, dto => dto.Id!.Value, existingOrders, null, false, cancellationToken);
        }

        /// <summary>
        /// Processes barcodes one show code at a time: it updates existing barcodes and their
        /// imported orders, inserts new barcodes, links them to local orders, inserts their
        /// imported orders, and then applies external deletions.
        /// </summary>
        private async Task<int> SaveBarcodes(SyncScansResponseDto response, CancellationToken cancellationToken)
        {
            int savedItemsCount = 0;

            if (response.Barcodes == null)
                return savedItemsCount;

            var groupedBarcodes = response.Barcodes.Where(d => d.ShowCode != null).GroupBy(d => d.ShowCode);

            foreach (var group in groupedBarcodes)
            {
                // Keyed by barcode text, so two DTOs with the same code in one show make
                // ToDictionary throw; DTOs with no code are dropped.
                var barcodeDtos = group.Where(b => b.Barcode != null).ToDictionary(b => b.Barcode!);


                // The barcodes are loaded tracked and with ImportedOrder included, so mapping can
                // update the related imported order in place.
                Dictionary<string, Barcode> existingBarcodes = await _appDbContext.Barcodes
                    .Include(b => b.ImportedOrder)
                    .Where(b => b.EventId == group.Key && barcodeDtos.Keys.Contains(b.Code)).ToDictionaryAsync(b => b.Code, cancellationToken);


                foreach (var existingBarcodeKeyValue in existingBarcodes)
                {
                    var dto = barcodeDtos[existingBarcodeKeyValue.Key];
                    _mapper.Map(dto, existingBarcodeKeyValue.Value);

                    if (dto.ExternalInformaton != null)
                    {
                        _mapper.Map(dto.ExternalInformaton, existingBarcodeKeyValue.Value.ImportedOrder);
                    }
                }

                if (existingBarcodes.Any())
                {
                    // IncludeGraph carries the ImportedOrder changes mapped above into the same
                    // bulk update.
                    await _appDbContext.BulkUpdateAsync(existingBarcodes.Values, options =>
                    {
                        options.IncludeGraph = true;
                    }, cancellationToken);
                }

                // Barcodes flagged as deleted externally are not inserted; if they already exist
                // locally, they are removed in DeleteExternalBarcodes.
                var newBarcodes = barcodeDtos.Where(b => !existingBarcodes.ContainsKey(b.Key) &&
                    (b.Value.ExternalInformaton == null || b.Value.ExternalInformaton.IsDeleted != true)).Select(d => d.Value).ToArray();

                var newOrderIds = newBarcodes.Select(d => d.OrderId).Where(o => o != null).Distinct().ToArray();

                // Maps the server's OrderId to the local Order.Id. It relies on SaveOrders having
                // run first in this sync, and on duplicates taking the first row.
                var existingOrders = await _appDbContext.Orders.AsNoTracking().Where(o => newOrderIds.Contains(o.OrderId))
                    .GroupBy(s => s.OrderId)
                    .ToDictionaryAsync(s => s.Key, s => s.First().Id, cancellationToken);

                var barcodesToAdd = new List<Barcode>();
                var allImportedOrders = new Dictionary<string, ImportedOrder>();

                foreach (var dto in newBarcodes)
                {
                    var barcode = _mapper.Map<Barcode>(dto);

                    if (dto.OrderId != null)
                    {
                        if (existingOrders.TryGetValue(dto.OrderId.Value, out var existingOrderId))
                        {
                            barcode.OrderId = existingOrderId;
                        }
                        else
                        {
                            // An unknown order does not stop the insert; the barcode is stored
                            // without an OrderId and a warning is logged.
                            _logger.LogWarning("Sync: failed to find order with id {orderId} for barcode {barcode} for show {showCode} (sync from: {requestSyncId} to: {maxSyncId})",
                                dto.OrderId, barcode, group.Key, response.RequestSyncId, response.MaxSyncId);
                        }
                    }

                    if (dto.ExternalInformaton != null)
                    {
                        barcode.ImportedOrder = _mapper.Map<ImportedOrder>(dto.ExternalInformaton);
                        allImportedOrders.Add(barcode.Code, barcode.ImportedOrder);
                    }

                    barcodesToAdd.Add(barcode);
                }

                if (barcodesToAdd.Any())
                {
                    await _appDbContext.BulkInsertAsync(barcodesToAdd, options =>
                    {
                        options.AutoMapOutputDirection = false;
                    }, cancellationToken);
                    var insertedBarcodes = barcodesToAdd.Select(s => s.Code).ToArray();

                    // The new barcode ids are read back by event and code, so each imported order
                    // can get the BarcodeId of its barcode before it is inserted.
                    var insertedBarcodesAndIds = await _appDbContext.Barcodes.AsNoTracking().Where(w => w.EventId == group.Key && insertedBarcodes!.Contains(w.Code)).Select(s => new { s.Id, s.Code }).ToDictionaryAsync(x => x.Code, x => x.Id, cancellationToken);

                    foreach (var keyValue in allImportedOrders)
                    {
                        // An imported order whose barcode is not found by this query keeps its
                        // mapped BarcodeId.
                        if (insertedBarcodesAndIds.ContainsKey(keyValue.Key))
                        {
                            keyValue.Value.BarcodeId = insertedBarcodesAndIds[keyValue.Key];
                        }
                    }

                    // This runs only when barcodes were inserted, and may be called with an empty
                    // collection when none of them carried external information.
                    await _appDbContext.BulkInsertAsync(allImportedOrders.Values, options =>
                    {
                        options.InsertKeepIdentity = true;
                        options.AutoMapOutputDirection = false;
                    }, cancellationToken);
                }

                // Deleted from external services, but not in ACN
                await DeleteExternalEntities(response.TicketTypes, barcodeDtos, existingBarcodes, cancellationToken);

                // Clears the tracked barcodes of this show before the next group is loaded, so
                // entities from earlier groups are not written again.
                _appDbContext.ChangeTracker.Clear();
            }


            // Example: ten barcodes in the response, three of them without a show code, still give
            // 10.
            savedItemsCount = response.Barcodes.Count;

            return savedItemsCount;
        }

        /// <summary>
        /// Deletes externally removed barcodes first and then ticket types flagged as deleted. It
        /// is called once per show code group, so ticket-type deletions happen only when the
        /// response holds at least one barcode with a show code.
        /// </summary>
        private async Task DeleteExternalEntities(ICollection<TicketTypeDto> ticketTypes, Dictionary<string, BarcodeDto> barcodeDtos, Dictionary<string, Barcode> existingBarcodes, CancellationToken cancellationToken)
        {
            await DeleteExternalBarcodes(barcodeDtos, existingBarcodes, cancellationToken)
                .ContinueWith(task =>
                {
                    // When the barcode deletion faulted, its AggregateException is rethrown, so
                    // the ticket-type deletion does not run.
                    if (task.IsFaulted)
                    {
                        throw task.Exception!;
                    }

                    // The ticket-type deletion gets CancellationToken.None, so it is not cancelled
                    // once it has started; the token passed to ContinueWith can still cancel the
                    // continuation before it starts.
                    return DeleteExternalTicketTypes(ticketTypes, CancellationToken.None);
                }, cancellationToken)
                .Unwrap();
        }

        private async Task DeleteExternalTicketTypes(ICollection<TicketTypeDto>? ticketTypes, CancellationToken cancellationToken)
        {
            if (ticketTypes == null)
                return;

            // Only ticket types with an id that are explicitly flagged IsDeleted == true are
            // selected.
            var externalTicketTypeIdsToDelete = ticketTypes.Where(t => t.Id != null && t.IsDeleted == true).Select(t => t.Id!).ToArray();

            if (externalTicketTypeIdsToDelete.Any())
            {
                var ticketTypeEntities = await _appDbContext.TicketTypes.Where(b => externalTicketTypeIdsToDelete.Contains(b.Id)).ToArrayAsync(cancellationToken);
                await _appDbContext.BulkDeleteAsync(ticketTypeEntities, cancellationToken);
            }
        }

        /// <summary>
        /// Removes only barcodes that exist locally and whose external information is flagged as
        /// deleted; new barcodes with that flag were already skipped at insert.
        /// </summary>
        private async Task DeleteExternalBarcodes(Dictionary<string, BarcodeDto>? externalBarcodeDtos, Dictionary<string, Barcode>? existingBarcodes, CancellationToken cancellationToken)
        {
            if (externalBarcodeDtos == null || existingBarcodes == null)
                return;

            var barcodeDtosToDelete = externalBarcodeDtos.Where(d => d.Value.ExternalInformaton?.IsDeleted == true).Select(b => b.Key).ToArray();

            if (barcodeDtosToDelete.Any())
            {
                await _appDbContext.BulkDeleteAsync(existingBarcodes.Where(b => barcodeDtosToDelete.Contains(b.Key)).Select(d => d.Value), cancellationToken);
            }
        }

        /// <summary>
        /// Applies the server's scans to the local Scans table, marking every one as synced, and
        /// returns the number of scans in the response, counting both updated and new ones.
        /// </summary>
        private async Task<int> SaveScans(SyncScansResponseDto response, CancellationToken cancellationToken)
        {
            if (response.Scans == null)
                return 0;

            foreach (var scanDto in response.Scans)
            {
                // A scan counts as the same scan when barcode, show code and recorded date all
                // match; the lookup queries the database, so scans added earlier in this loop are
                // not found by it.
                var existingScan = await _appDbContext.Scans.FirstOrDefaultAsync(w => w.BarcodeMatched == scanDto.Barcode && w.EventId == scanDto.ShowCode && w.RecordedDate == scanDto.RecordedDate, cancellationToken);
                var isNew = existingScan == null;
                // An existing scan is tracked, so mapping onto it is enough for SaveChangesAsync
                // to write the update.
                var scan = existingScan == null ? _mapper.Map<Data.Model.Scan>(scanDto) : _mapper.Map(scanDto, existingScan);
                scan.Synced = true;

                if (isNew)
                {
                    // Resets the mapped id to 0 so that the local row gets its own key.
                    scan.Id = 0;
                    // Links the scan to the local barcode with the same event and code; if none is
                    // found, Barcode stays null.
                    scan.Barcode = await _appDbContext.Barcodes.FirstOrDefaultAsync(b => b.EventId == scan.EventId && b.Code == scan.BarcodeMatched, cancellationToken);
                    _appDbContext.Scans.Add(scan);
                }
            }

            await _appDbContext.SaveChangesAsync(cancellationToken);

            return response.Scans.Count;
        }

        /// <summary>
        /// Generic upsert used for events, ticket types and orders. DTOs are keyed by dtoKey; every
        /// entity in entitiesToUpdate gets its DTO values mapped onto it and is bulk updated; DTOs
        /// with no matching entity are mapped to new entities and bulk inserted; entitiesToDelete
        /// is optional. Example: five DTOs, two of them already stored, give two updates and three
        /// inserts, and the method returns 3.
        /// </summary>
        private async Task<int> SyncEntities<TDto, TEntity, TKey>(ICollection<TDto> dtos, Func<TDto, TKey> dtoKey, IReadOnlyDictionary<TKey, TEntity> entitiesToUpdate, IReadOnlyList<TEntity>? entitiesToDelete = null, bool identityInsert = true, CancellationToken cancellationToken = default) where TEntity : class
        {
            // Duplicate DTO keys make ToDictionary throw.
            var dtosByKey = dtos.Where(t => dtoKey(t) != null).ToDictionary(t => dtoKey(t)!);

            foreach (var entityToUpdate in entitiesToUpdate.Keys)
            {
                var entityToUpdateModel = entitiesToUpdate[entityToUpdate];
                // Every key in entitiesToUpdate needs a matching DTO, or this indexer throws; the
                // callers build that dictionary from the DTO ids.
                var dto = dtosByKey[entityToUpdate];
                _mapper.Map(dto, entityToUpdateModel);
            }

            if (entitiesToUpdate.Any())
            {
                await _appDbContext.BulkUpdateAsync(entitiesToUpdate.Values, options =>
                {
                    options.AutoMapOutputDirection = false;
                }, cancellationToken);
            }

            var newDtos = dtos.Where(t => dtoKey(t) != null).Where(t => !entitiesToUpdate.ContainsKey(dtoKey(t)!));
            var newItems = _mapper.Map<TEntity[]>(newDtos);

            if (newItems.Any())
            {
                await _appDbContext.BulkInsertAsync(newItems, options =>
                {
                    // InsertKeepIdentity follows the identityInsert argument passed in by the
                    // caller.
                    options.InsertKeepIdentity = identityInsert;
                    options.AutoMapOutputDirection = false;
                }, cancellationToken);
            }

            if (entitiesToDelete?.Any() == true)
            {
                await _appDbContext.BulkDeleteAsync(entitiesToDelete, cancellationToken);
            }

            // Only inserted items are counted; updates are not included.
            var savedItemsCount = newItems.Length;

            return savedItemsCount;
        }

        /// <summary>
        /// Builds and sends the sync request and returns it, together with the loaded unsynced
        /// scans and the server response.
        /// </summary>
        private async Task<(SyncScansRequestDto request, List<Data.Model.Scan> localScans, SyncScansResponseDto response)> SyncScansAsync(long? syncId, CancellationToken cancellationToken = default)
        {
            // Only the first area configuration is used, so the device is treated as holding at
            // most one.
            var areaConfiguration = await _appDbContext.AreaConfigurations.FirstOrDefaultAsync(cancellationToken);
            // Every local event id is sent as a show code, cast to int.
            var downloadedShowCodes = await _appDbContext.Events.Select(x => (int)x.Id).ToListAsync(cancellationToken);

            var newScans = await _appDbContext.Scans.Where(s => s.Synced == false).ToListAsync(cancellationToken);

            var user = _userProvider.LoggedInUser;
            var configuration = await _userConfigurationService.GetUserConfigurationAsync(user.Id, cancellationToken);
            var deviceId = configuration.AssignedDeviceId;

            // Throws before anything is sent when no device is assigned, so SyncAsync stops and no
            // sync id is saved.
            if (deviceId <= 0)
                throw new Exception("Scans cannot be logged without a device id, the app is in an invalid state");

            if (areaConfiguration != null)
            {
                _logger.LogInformation("Syncing {Count} local scans on area configuration {AreaConfigurationId} with sync-id {SyncId}",
                    newScans.Count, areaConfiguration.Id, syncId);
            }
            else
            {
                _logger.LogInformation("Syncing {Count} local scans on event {EventIds} with sync-id {SyncId}",
                    newScans.Count, String.Join(',', downloadedShowCodes), syncId);
            }

            var request = new SyncScansRequestDto
            {
                SyncId = syncId,
                DeviceId = deviceId,
                Scans = (newScans.Any() ? (from s in newScans
                                           select new SyncScanRequestDto
                                           {
                                               // Each local scan is sent with the id of the current
                                               // logged-in user, not of the user who recorded it.
                                               RecordedDate = s.RecordedDate,
                                               Barcode = s.BarcodeMatched,
                                               UserId = _userProvider.LoggedInUser.Id,
                                               ScanResultType = s.ScanResultType,
                                               ScanType = s.ScanType,
                                               ShowCode = (int?)s.EventId,
                                               AreaId = s.AreaId,
                                               EntranceId = s.EntranceId,
                                           })
                                           : Enumerable.Empty<SyncScanRequestDto>()).ToList(),
                AreaConfiguration = areaConfiguration == null ? null : new SyncAreaConfigurationRequestDto
                {
                    Id = areaConfiguration.Id,
                    LastModifiedUnixTimeSeconds = areaConfiguration.LastModifiedUnixTimeSeconds
                },
                ShowCodes = downloadedShowCodes
            };

            var response = await _accessControlApiClient.SyncScansAsync(request, cancellationToken);

            if (areaConfiguration != null)
            {
                _logger.LogInformation("Received {Count} new scans for area configuration {AreaConfigurationId} with sync-id {SyncId}",
                    response.Scans?.Count, areaConfiguration.Id, response.MaxSyncId);
            }
            else
            {
                _logger.LogInformation("Received {Count} new scans for event {EventIds} with sync-id {SyncId}",
                    response.Scans?.Count, String.Join(',', downloadedShowCodes), response.MaxSyncId);
            }

            return (request, newScans, response);
        }
    }
}
