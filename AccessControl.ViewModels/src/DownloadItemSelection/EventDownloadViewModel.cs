/*
 * Downloads the data for a set of events, and optionally an area configuration, and decides when
 * the user may move on to scanning. Initialization stops the sync scheduler and opens a
 * transaction on a scoped context provider. It then hands a download handler one job per event, a
 * job for unknown barcode scans and, with an area configuration, an areas job. Each job's
 * ProgressChanged updates overall progress and failure state. Once every event and area job has
 * succeeded, the handler commits the transaction and publishes a configuration change. Starting
 * scanning restarts the scheduler, and going back, deactivation and disposal release the context
 * provider.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Resources;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;
using AccessControl.ViewModels.DownloadItemSelection.Model;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications;
using AccessControl.ViewModels.Notifications.DownloadItemSelection;
using AccessControl.ViewModels.Notifications.Scanning;
using AccessControl.ViewModels.Sync;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace AccessControl.ViewModels.DownloadItemSelection;

/// <summary>
/// The area configuration id is set only by the two-argument constructor. A non-null id adds an
/// areas job and selects DownloadAreaHandler.
/// </summary>
public class DownloadViewModelInitArgs
{
    public List<EventHeader> Events { get; }

    public int? AreaConfigurationId { get; }

    public DownloadViewModelInitArgs(List<EventHeader> events)
    {
        Events = events;
    }

    public DownloadViewModelInitArgs(int areaConfigurationId, List<EventHeader> events)
        : this(events)
    {
        AreaConfigurationId = areaConfigurationId;
    }
}

public partial class EventDownloadViewModel : PageViewModel<DownloadViewModelInitArgs>, IDisposable
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IMediator _mediator;
    private readonly ISyncScheduler _syncScheduler;
    private readonly IScanSyncService _scanSyncService;

    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly List<IDownloadJob> _jobs = new();

    /// <summary>
    /// Comes from its own service scope and holds an open transaction until the commit in
    /// Job_ProgressChanged, after which it is null.
    /// </summary>
    private IDbContextProvider? _dbContextProvider;

    private bool _isAreaConfiguration;
    private int _eventsCount;

    /// <summary>
    /// The is pattern binds tighter than &amp;&amp;, so the status test applies only to event and
    /// area jobs. With two succeeded event jobs and the unknown-scans job still running, the result
    /// is true; with no jobs it is false.
    /// </summary>
    public bool CanContinue => _jobs?.Count > 0 && !_jobs.Any(x => x is DownloadEventJob or DownloadAreasJob && x.Status != JobStatus.Succeeded);

    [ObservableProperty]
    private double _overallDownload;

    [ObservableProperty]
    private double _overallInstall;

    [ObservableProperty]
    private bool _allFinished;

    [ObservableProperty]
    private bool _hasFailed;

    public ObservableCollection<DownloadAreasJob> Areas { get; set; } = new();

    public ObservableCollection<DownloadEventJob> Events { get; set; } = new();

    public EventDownloadViewModel(
        IServiceScopeFactory serviceScopeFactory,
        IMediator mediator,
        IPopupManager popupManager,
        ISyncScheduler syncScheduler,
        IScanSyncService scanSyncService,
        ILogger<EventDownloadViewModel> logger)
        : base(popupManager, logger)
    {
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _syncScheduler = syncScheduler ?? throw new ArgumentNullException(nameof(syncScheduler));
        _scanSyncService = scanSyncService ?? throw new ArgumentNullException(nameof(scanSyncService));

        _cancellationTokenSource = new CancellationTokenSource();
    }

    protected async override Task HandleInitializeAsync(DownloadViewModelInitArgs args, CancellationToken cancellationToken = default)
    {
        // The downloads go on after initialization, so the page shows their progress. A failure
        // is logged and shown as a failed initialization is.
        _ = InitAndStartDownloads(args, cancellationToken).ContinueWith(async failed =>
        {
            _logger.LogError(failed.Exception, "Failed to start the downloads");
            await AlertAsync(Shared.Error_Title, Shared.ApplicationException);
        }, TaskContinuationOptions.OnlyOnFaulted);
    }

    protected override void HandleDeactive()
    {
        _dbContextProvider?.Dispose();
        _cancellationTokenSource.Cancel();
    }

    private async Task InitAndStartDownloads(DownloadViewModelInitArgs args, CancellationToken cancellationToken)
    {
        // The scheduler stays stopped during the downloads and is restarted only from
        // StartScanningAsync.
        await _syncScheduler.Stop(cancellationToken);

        await _scanSyncService.EnsureSyncIdAsync(_cancellationTokenSource.Token);

        Events.Clear();
        Areas.Clear();
        _jobs.Clear();

        _dbContextProvider?.Dispose();

        _dbContextProvider = _serviceScopeFactory.CreateScope().ServiceProvider.GetRequiredService<IDbContextProvider>();
        _dbContextProvider.TryBeginTransaction();

        // ToList makes CreateEventDownloadJob run for every event now. Each job is then registered
        // in Events and _jobs before CanContinue is raised and the handler starts.
        var jobs = args.Events.Select(CreateEventDownloadJob).ToList();
        var eventIds = args.Events.Select(x => x.EventId).ToArray();
        jobs.Add(CreateUnknownScansJob(eventIds));

        if (args.AreaConfigurationId.HasValue)
        {
            jobs.Add(CreateAreasJob(args.AreaConfigurationId.Value));
        }

        OnPropertyChanged(nameof(CanContinue));

        _isAreaConfiguration = args.AreaConfigurationId.HasValue;
        _eventsCount = args.Events.Count;

        IDownloadHandler handler = args.AreaConfigurationId.HasValue
            ? new DownloadAreaHandler(jobs)
            : new DownloadEventsHandler(jobs);

        await handler.HandleAsync(_cancellationTokenSource.Token);
    }

    [RelayCommand]
    public async Task StartScanningAsync()
    {
        // The command does nothing until every event and area job has succeeded.
        if (CanContinue)
        {
            _syncScheduler.Restart();
            await _mediator.Publish(new ScanViewRequested());
        }
    }

    /// <summary>
    /// Each read builds a new command. It disposes the context provider before the navigation
    /// request, whether or not its transaction was committed.
    /// </summary>
    public ICommand GoBackCommand => new RelayCommand(async () =>
    {
        _dbContextProvider?.Dispose();

        await _mediator.Publish(new GoBackRequested(clearParameters: true));
    });

    private IDownloadJob CreateEventDownloadJob(EventHeader e)
    {
        var job = new DownloadEventJob(e.EventId, e.AreaConfigurationId, e.EventName, e.Start, e.TicketTypes, _serviceScopeFactory, _logger);
        job.ProgressChanged += Job_ProgressChanged;

        Events.Add(job);
        _jobs.Add(job);

        return job;
    }

    private IDownloadJob CreateUnknownScansJob(long[] eventIds)
    {
        // This job is tracked in _jobs but appears in no bound collection, and CanContinue does
        // not wait for it.
        var job = new DownloadUnknownBarcodeScansJob(eventIds, _serviceScopeFactory);
        job.ProgressChanged += Job_ProgressChanged;

        _jobs.Add(job);

        return job;
    }

    private IDownloadJob CreateAreasJob(int areaConfigurationId)
    {
        var job = new DownloadAreasJob(areaConfigurationId, _serviceScopeFactory);
        job.ProgressChanged += Job_ProgressChanged;

        Areas.Add(job);
        _jobs.Add(job);

        return job;
    }

    private void Job_ProgressChanged(object? sender, EventArgs e)
    {
        var jobs = _jobs.OfType<BaseDownloadJob>().ToList();

        // Averages each job's percentage as a fraction, clamped to 0..1. For example, jobs at 50
        // and 100 percent give (0.5 + 1.0) / 2 = 0.75.
        OverallDownload = Math.Min(Math.Max(0, jobs.Sum(x => x.DownloadPercentage / 100d) / jobs.Count), 1);
        OverallInstall = Math.Min(Math.Max(0, jobs.Sum(x => x.InstallPercentage / 100d) / jobs.Count), 1);

        // Cancelled counts as failed. AllFinished requires every counted job to succeed, while
        // CanContinue looks only at event and area jobs.
        HasFailed = jobs.Any(x => x.Status == JobStatus.Failed || x.Status == JobStatus.Cancelled);
        AllFinished = jobs.All(x => x.Status == JobStatus.Succeeded);

        // The lock and the null check let the commit, the disposal and the message happen at most
        // once per provider, even if handler calls overlap.
        lock (this)
        {
            if (CanContinue && _dbContextProvider is not null)
            {
                _dbContextProvider.CommitTransaction();
                _dbContextProvider.Dispose();
                _dbContextProvider = null;

                // Publish is not awaited, so the handler continues while the message is handled.
                _mediator.Publish(new EventConfigurationChanged(_isAreaConfiguration, _eventsCount), _cancellationTokenSource.Token);
            }
        }

        OnPropertyChanged(nameof(CanContinue));
    }

    public void Dispose()
    {
        _jobs.OfType<BaseDownloadJob>().ToList().ForEach(x => x.ProgressChanged -= Job_ProgressChanged);

        _dbContextProvider?.Dispose();
        _cancellationTokenSource.Dispose();
    }
}
