/*
 * Downloads one event with its ticket types, orders, barcodes and reset options from a remote
 * service, installs them locally, and later downloads and installs the event's scans, reporting
 * download and install percentages as a background job. Step 1 downloads the event in its own
 * service scope, then runs the install steps as chained tasks whose awaits enforce the order they
 * need and whose shared linked token carries cancellation. The barcode ids returned by the two
 * barcode installs are merged and kept in _barcodes, which step 3 needs to save scans, so step 3
 * relies on step 1 having run first. If step 1 fails after the download returned, the event is
 * removed again before an error is rethrown. Step 2 does no work and only marks itself succeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using AccessControl.Core.Models;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.Resources.Download;
using AccessControl.Resources.DownloadItemSelection;
using AccessControl.Resources.Update;
using AccessControl.ViewModels.Notifications;

using FluentResults;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace AccessControl.ViewModels.DownloadItemSelection.DownloadJobs
{
    public class DownloadEventJob : BaseDownloadJob
    {
        /// <summary>
        /// Identifies the event for the event, scans and removal calls; _areaConfigurationId is
        /// passed only to the scan download, and _ticketTypes only to the event download.
        /// </summary>
        private readonly long _eventId;
        private readonly long? _areaConfigurationId;
        private readonly ICollection<string> _ticketTypes;

        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger _logger;

        /// <summary>
        /// Step 3 gives this snapshot a token from its own CancellationTokenSource.
        /// </summary>
        private readonly DownloadSnapshot _downloadSnapshot = new DownloadSnapshot();

        /// <summary>
        /// Maps each installed barcode string to the id returned by SaveBarcodesAsync; filled at
        /// the end of a successful step 1 and read by step 3 when saving scans, so it stays empty
        /// until step 1 finishes.
        /// </summary>
        private Dictionary<string, long> _barcodes = new Dictionary<string, long>();

        /// <summary>
        /// Records how far step 1 got; the catch block compares it with EventDownloaded to decide
        /// whether a rollback is needed.
        /// </summary>
        private DownloadEventStatus _downloadEventStatus;
        private IEventDownloadService downloadService;
        private IEventInstallService eventInstallService;
        private IEventRemovalService _eventRemovalService;

        /// <summary>
        /// Per-step install percentages set in step 1; each of the seven install steps adds one
        /// share to InstallPercentage, so their sum reaches 100.
        /// </summary>
        private (double allocatedDownloadIncrement,
            double installTicketTypeContribution,
            double installBarcodeResetOption,
            double installSeeBarcodeContribution,
            double installExternalBarcodeContribution,
            double installScanContribution) _installIncrements;

        public DownloadEventJob(
            long eventId,
            long? areaConfigurationId,
            string eventName,
            DateTime? start,
            ICollection<string> ticketTypes,
            IServiceScopeFactory serviceScopeFactory,
            ILogger logger)
        {
            // The scope factory is required because every service used here is resolved from a new
            // scope; the logger is stored without a check.
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
            _logger = logger;

            _eventId = eventId;
            _areaConfigurationId = areaConfigurationId;
            _ticketTypes = ticketTypes;

            Title = eventName;
            // With a null start both parts are empty, so the display becomes ", ".
            DateTimeDisplay = $"{start?.ToShortDateString()}, {start?.ToShortTimeString()}";
        }

        // Implementation of the base class abstract property
        public override string DateTimeDisplay { get; set; }

        /// <summary>
        /// Shows the barcode count taken in step 1, the see and external barcodes combined.
        /// </summary>
        public override string NumberOfItemsDisplay => string.Format(
            Update.Label_NumberOfTickets_Format,
            NumberOfItems);

        protected override async Task PerformStep1Async(
            bool retry = false,
            CancellationToken cancellationToken = default)
        {
            var stopwatch = Stopwatch.StartNew();
            // Services resolved here come from a scope disposed when the method returns; the
            // install tasks and the rollback use them before that because they are all awaited in
            // this method.
            Status = JobStatus.InProgress;

            // Create a new scope since this VM is singleton
            using IServiceScope scope = _serviceScopeFactory.CreateScope();
            eventInstallService = scope.ServiceProvider.GetRequiredService<IEventInstallService>();
            _eventRemovalService = scope.ServiceProvider.GetRequiredService<IEventRemovalService>();

            // Create a CancellationTokenSource that is canceled
            // if the original token is canceled.
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            // Register a callback to cancel this source when the original token is canceled.
            using CancellationTokenRegistration registration = cancellationToken.Register(() => linkedCts.Cancel());

            try
            {
                // Download the event from the remote API.
                int id;
                DownloadedEventDto downloadedEvent;
                // The download service lives only in this inner scope and is disposed as soon as
                // the event and its id are read.
                using (IServiceScope downloadScope = _serviceScopeFactory.CreateScope())
                {
                    downloadService = downloadScope.ServiceProvider.GetRequiredService<IEventDownloadService>();

                    downloadedEvent = await downloadService.DownloadEventAsync(
                            _eventId,
                            _ticketTypes,
                            DownloadProgress
                        )
                        .ConfigureAwait(false);

                    id = downloadedEvent.EventInfo.Id;
                }

                // Example: 120 see barcodes and 30 external barcodes give NumberOfItems 150.
                NumberOfItems = downloadedEvent.SeeBarcodes.Count + downloadedEvent.ExternalBarcodes.Count;
                // Seven install steps, each an equal share: event info, ticket types and reset
                // options take the ticket type share, then orders, both barcode sets and scans.
                var installShare = 100d / 7;
                // Each share is 100/7 ≈ 14.2857; six of them are added in this step, leaving
                // InstallPercentage near 85.71, and the scan install in step 3 adds the seventh,
                // with InstallProgress clamping rounding at 100.
                _installIncrements = (0, installShare, installShare, installShare, installShare, installShare);

                linkedCts.Token.ThrowIfCancellationRequested();

                // From here on any failure counts as an install failure, so the catch block rolls
                // the event back.
                _downloadEventStatus = DownloadEventStatus.EventDownloaded;

                // Start all install tasks without awaiting
                Task eventInfoInstall = Task.Run(async () =>
                {
                    // Event info has no prerequisite; ticket types wait for it, orders run
                    // alongside both, and the remaining tasks await the tasks they need.
                    Console.WriteLine($"EventInfo install started at {stopwatch.Elapsed}");
                    await eventInstallService.SaveEventInfoAsync(downloadedEvent.EventInfo, linkedCts.Token)
                        .ConfigureAwait(false);
                    InstallProgress(_installIncrements.installTicketTypeContribution);
                    linkedCts.Token.ThrowIfCancellationRequested();
                    Console.WriteLine($"EventInfo install completed at {stopwatch.Elapsed}");
                });

                Task ticketTypeInstall = Task.Run(async () =>
                {
                    await eventInfoInstall;
                    Console.WriteLine($"TicketType install started at {stopwatch.Elapsed}");
                    await eventInstallService.SaveTicketTypesAsync(downloadedEvent.TicketTypes, linkedCts.Token)
                        .ConfigureAwait(false);
                    InstallProgress(_installIncrements.installTicketTypeContribution);
                    linkedCts.Token.ThrowIfCancellationRequested();
                    Console.WriteLine($"TicketType install completed at {stopwatch.Elapsed}");
                });

                Task orderInstall = Task.Run(async () =>
                {
                    Console.WriteLine($"Orders install started at {stopwatch.Elapsed}");
                    await eventInstallService.SaveOrdersAsync(id, downloadedEvent.Orders, linkedCts.Token)
                        .ConfigureAwait(false);
                    InstallProgress(_installIncrements.installBarcodeResetOption);
                    linkedCts.Token.ThrowIfCancellationRequested();
                    Console.WriteLine($"Orders install completed at {stopwatch.Elapsed}");
                });

                Task<IDictionary<string, long>> seeBarcodesInstall = Task.Run(async () =>
                {
                    // See barcodes start only after ticket types and orders are saved, so those
                    // rows already exist when barcodes are written.
                    await ticketTypeInstall;
                    await orderInstall;
                    Console.WriteLine($"See barcodes install started at {stopwatch.Elapsed}");
                    IDictionary<string, long> seeBarcodes = await eventInstallService.SaveBarcodesAsync(id, downloadedEvent.SeeBarcodes, linkedCts.Token)
                        .ConfigureAwait(false);
                    InstallProgress(_installIncrements.installSeeBarcodeContribution);
                    linkedCts.Token.ThrowIfCancellationRequested();
                    Console.WriteLine($"See Barcodes install completed at {stopwatch.Elapsed}");
                    return seeBarcodes;
                });

                _downloadEventStatus = DownloadEventStatus.TicketTypesDownloaded;

                linkedCts.Token.ThrowIfCancellationRequested();

                Task<IDictionary<string, long>> externalBarcodesInstall = Task.Run(async () =>
                {
                    // External barcodes wait for the see barcodes, so the two barcode saves never
                    // run concurrently.
                    await seeBarcodesInstall;
                    Console.WriteLine($"External barcodes install started at {stopwatch.Elapsed}");
                    IDictionary<string, long> externalBarcodes = await eventInstallService.SaveBarcodesAsync(id, downloadedEvent.ExternalBarcodes, linkedCts.Token)
                        .ConfigureAwait(false);
                    InstallProgress(_installIncrements.installExternalBarcodeContribution);
                    linkedCts.Token.ThrowIfCancellationRequested();
                    Console.WriteLine($"External Barcodes install completed at {stopwatch.Elapsed}");
                    return externalBarcodes;
                });

                _downloadEventStatus = DownloadEventStatus.SeeBarcodesDownloaded;

                linkedCts.Token.ThrowIfCancellationRequested();

                Task barcodeResetOptionInstall = Task.Run(async () =>
                {
                    // A null result from either barcode save is treated as empty; ToDictionary
                    // throws on a barcode string present in both sets, which fails the step and
                    // triggers the rollback.
                    var installedBarcodes = ((await seeBarcodesInstall) ?? Enumerable.Empty<KeyValuePair<string, long>>())
                        .Concat((await externalBarcodesInstall) ?? Enumerable.Empty<KeyValuePair<string, long>>())
                        .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                    Console.WriteLine($"BRO install started at {stopwatch.Elapsed}");
                    // Reset options need the barcode ids, so this task waits for both barcode
                    // installs to finish.
                    await eventInstallService.SaveBarcodeResetOptionsAsync(downloadedEvent.BarcodesResetOptions, installedBarcodes, linkedCts.Token)
                        .ConfigureAwait(false);
                    InstallProgress(_installIncrements.installTicketTypeContribution);
                    linkedCts.Token.ThrowIfCancellationRequested();
                    Console.WriteLine($"BRO install completed at {stopwatch.Elapsed}");
                });

                _downloadEventStatus = DownloadEventStatus.ExternalBarcodesDownloaded;

                // Task.WhenAll rethrows a failure from any install task, sending it to the catch
                // block.
                linkedCts.Token.ThrowIfCancellationRequested();

                // Wait for all the independent tasks to complete
                await Task.WhenAll(
                    eventInfoInstall,
                    ticketTypeInstall,
                    orderInstall,
                    seeBarcodesInstall,
                    externalBarcodesInstall,
                    barcodeResetOptionInstall
                ).ConfigureAwait(false);

                // Rebuilt from the already completed tasks, so the awaits return immediately; the
                // same duplicate key rule applies.
                var barcodes = ((await seeBarcodesInstall) ?? Enumerable.Empty<KeyValuePair<string, long>>())
                    .Concat((await externalBarcodesInstall) ?? Enumerable.Empty<KeyValuePair<string, long>>())
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                // store barcodes to be used to install scans
                _barcodes = barcodes;

                _downloadEventStatus = DownloadEventStatus.OrdersDownloaded;

                linkedCts.Token.ThrowIfCancellationRequested();

                _downloadEventStatus = DownloadEventStatus.Finished;
                Status = JobStatus.Step1Succeeded;
            }
            catch (Exception ex)
            {
                // The status is read before being reset to None, so a later run starts clean
                // whatever happens below.
                Status = JobStatus.Failed;
                _logger.LogError(ex, "An error occurred while downloading event {EventId}", _eventId);
                var tmpStatus = _downloadEventStatus;
                _downloadEventStatus = DownloadEventStatus.None;
                // at this stage, we do not know if we need to rollback changes, or if download went through but
                // install did not. For this reason, we will do the rollback but report the more suitable of the
                // two errors
                switch (tmpStatus)
                {
                    // Every status assigned after the download returned is at or above
                    // EventDownloaded in the enum, so any of them leads to a rollback; None means
                    // the download itself failed.
                    case >= DownloadEventStatus.EventDownloaded:
                        try
                        {
                            _logger.LogWarning("Install failed midway, issuing a rollback for event {EventId}", _eventId);
                            // Uses a default token, so the rollback runs even when the failure
                            // came from cancellation.
                            await _eventRemovalService.RemoveEventAsync(_eventId, default);
                        }
                        catch (Exception ex2)
                        {
                            // The bare throw here rethrows the rollback exception, not the
                            // original one.
                            _logger.LogWarning(ex2, "Rollback attempt failed for event {EventId}", _eventId);
                            // the rollback has failed - force this exception to be reported up
                            throw;
                        }
                        // After a successful rollback, the bare throw after the switch rethrows
                        // the original exception.
                        break;
                    // no more rollback needed - report up the install failed
                    default:
                        // Nothing was installed yet, so the original exception is thrown directly.
                        _logger.LogError("No rollback needed for event {EventId}", _eventId);
                        throw ex;
                }

                // we have successfully rolled back, report the original install error up
                // as removal was only needed for our bookkeeping consistency and in other
                // cases does not need attention on it's own.
                throw;
            }
        }

        protected override Task PerformStep2Async(
            bool retry = false,
            CancellationToken cancellationToken = default)
        {
            // No work is done in this step; it only advances the job status.
            Status = JobStatus.Step2Succeeded;
            return Task.CompletedTask;
        }

        protected override async Task PerformStep3Async(
            bool retry = false,
            CancellationToken cancellationToken = default)
        {
            // Measures elapsed time for the console messages of the scan install.
            var stopwatch = Stopwatch.StartNew();

            CancellationTokenSource cts = new CancellationTokenSource();

            // Set the cancellation token for this job
            _downloadSnapshot.Token = cts.Token;

            // Scan download resets install pause state
            if (InstallPauseState.IsPaused)
                InstallPauseState.Change(this, false);

            DownloadedEventDto downloadedEvent;
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            using CancellationTokenRegistration registration = cancellationToken.Register(() => linkedCts.Cancel());

            // Create a new scope since this VM is singleton
            using (IServiceScope downloadScope = _serviceScopeFactory.CreateScope())
            {
                downloadService = downloadScope.ServiceProvider.GetRequiredService<IEventDownloadService>();

                // The retry flag and area configuration are passed through; download progress is
                // added through DownloadProgress as the service reports it.
                var result = await downloadService.DownloadScansAsync(
                        _eventId,
                        _areaConfigurationId,
                        retry,
                        DownloadProgress,
                        linkedCts.Token
                    )
                    .ConfigureAwait(false);

                linkedCts.Token.ThrowIfCancellationRequested();
                // ValueOrDefault yields the default, null for this type, when the result holds no
                // value, so a failed download ends up in the check below.
                downloadedEvent = result.ValueOrDefault;
            }

            // No scans result marks the job failed and throws with a resource message; no rollback
            // is done in this step.
            if (downloadedEvent == null)
            {
                Status = JobStatus.Failed;
                throw new InvalidOperationException(Download.Error_DownloadScans_Empty);
            }

            // The scans are saved through an install service resolved from a new scope.
            using IServiceScope installScope = _serviceScopeFactory.CreateScope();
            // The install service comes from a scope that lives until the method ends, covering
            // the awaited save below.
            IEventInstallService scanInstallService = installScope.ServiceProvider.GetRequiredService<IEventInstallService>();
            await Task.Run(async () =>
                {
                    Console.WriteLine($"Scans install started at {stopwatch.Elapsed}");
                    // The scans are linked through the barcode ids stored by step 1; if step 1 did
                    // not complete, _barcodes is the empty dictionary it starts with.
                    await scanInstallService.SaveScansAsync(downloadedEvent.Scans, _barcodes, linkedCts.Token)
                        .ConfigureAwait(false);
                    // Adds the seventh install share, bringing InstallPercentage to 100.
                    InstallProgress(_installIncrements.installScanContribution);
                    linkedCts.Token.ThrowIfCancellationRequested();
                    Console.WriteLine($"Scans install completed at {stopwatch.Elapsed}");
                })
                .ConfigureAwait(false);

            linkedCts.Token.ThrowIfCancellationRequested();
            Status = JobStatus.Step3Succeeded;
        }

        private void DownloadProgress(double progress)
        {
            // Adds the reported increment and clamps at 100; example: 95 plus 10 gives 100, not
            // 105.
            DownloadPercentage = Math.Min(DownloadPercentage + progress, 100d);
        }

        private void InstallProgress(double progress)
        {
            // Same clamping as DownloadProgress, so rounding in the 100/7 shares cannot push the
            // value past 100.
            InstallPercentage = Math.Min(InstallPercentage + progress, 100d);
        }

        /// <summary>
        /// Only the order relative to EventDownloaded matters in the shown code: None and
        /// Initialized sort below it, all later members at or above it.
        /// </summary>
        private enum DownloadEventStatus
        {
            None,
            Initialized,
            EventDownloaded,
            TicketTypesDownloaded,
            BarcodeResetOptionsDownloaded,
            OrdersDownloaded,
            SeeBarcodesDownloaded,
            ExternalBarcodesDownloaded,
            Finished
        }
    }
}
