/*
 * Runs two periodic background syncs, for scans and for event configuration, on timers whose rates
 * come from the current user's configuration. Each run goes through SyncAsync, which skips the run
 * when a sync is already running or the device is offline. For each run it performs, it tracks the
 * running state, logs failures and raises Synced with a timestamped result. Stop waits for a
 * running sync before tearing down the timers and the cancellation source. SyncImmediately stops,
 * runs both syncs in turn, then starts again.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Infrastructure;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Threading;
using ITimer = AccessControl.ViewModels.Infrastructure.ITimer;

namespace AccessControl.ViewModels.Sync;

internal partial class SyncScheduler : ObservableObject, ISyncScheduler, IDisposable
{
    /// <summary>
    /// Polling interval Drain uses while waiting for a running sync to end.
    /// </summary>
    private const int COMPLETION_DELAY_IN_MS = 100;

    private readonly ISchedulerProvider _schedulerProvider;
    private readonly IConnectivity _connectivity;
    private readonly IAppSettingsService _appSettingsService;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly ILogger<SyncScheduler> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private CancellationTokenSource? _cancellationTokenSource;
    private bool _isEnabled;
    /// <summary>
    /// Number of syncs inside SyncAsync; IsRunning is recomputed from it, so it turns false only
    /// when the count reaches zero.
    /// </summary>
    private uint _syncsInProgress;
    private ITimer? _scanSyncTimer;
    private ITimer? _eventConfigurationSyncTimer;
    private bool _disposedValue;

    [ObservableProperty]
    private bool _isRunning;

    public event EventHandler? Syncing;

    public event EventHandler<SyncResult>? Synced;

    public SyncScheduler(
        ISchedulerProvider schedulerProvider,
        IConnectivity connectivity,
        IAppSettingsService appSettingsService,
        IUserConfigurationService userConfigurationService,
        ILogger<SyncScheduler> logger,
        IServiceScopeFactory serviceScopeFactory)
    {
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
        _connectivity = connectivity ?? throw new ArgumentNullException(nameof(connectivity));
        _appSettingsService = appSettingsService;
        _userConfigurationService = userConfigurationService;
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
    }

    public async Task Restart()
    {
        await Stop();
        await Start();
    }

    /// <summary>
    /// Drain comes first so teardown never happens under a running sync; a cancelled token makes
    /// Drain throw, and StopInternal is then skipped.
    /// </summary>
    public async Task Stop(CancellationToken cancellationToken = default)
    {
        await Drain(cancellationToken);
        StopInternal();
    }

    public async Task SyncImmediately(CancellationToken cancellationToken = default)
    {
        await Stop(cancellationToken);

        // Drained by Stop, so neither run is skipped as already running; only the scan run raises
        // Syncing.
        await SyncAsync<ScanSyncResult>(SyncScans, triggerSyncingEvent: true, cancellationToken);
        await SyncAsync<EventConfigurationSyncResult>(SyncEventConfiguration, triggerSyncingEvent: false, cancellationToken);

        await Start(cancellationToken);
    }

    private async Task Start(CancellationToken cancellationToken = default)
    {
        // The timer callbacks read this field when they fire, so they use the source created by
        // the latest Start.
        _cancellationTokenSource = new CancellationTokenSource();

        var user = await _appSettingsService.GetUserAsync(cancellationToken);
        var config = await _userConfigurationService.GetUserConfigurationAsync(user.Id, cancellationToken);

        // Rates are in seconds and both must be set; for example, RemoteSyncRate 30 schedules a
        // scan sync every 30 seconds.
        TimeSpan syncRate = TimeSpan.FromSeconds(config.RemoteSyncRate!.Value);
        _scanSyncTimer = _schedulerProvider.StartTimer(syncRate, () => SyncAsync<ScanSyncResult>(SyncScans, triggerSyncingEvent: true, _cancellationTokenSource.Token));

        TimeSpan configurationRate = TimeSpan.FromSeconds(config.EventConfigurationSyncRate!.Value);
        _eventConfigurationSyncTimer = _schedulerProvider.StartTimer(configurationRate, () => SyncAsync<EventConfigurationSyncResult>(SyncEventConfiguration, triggerSyncingEvent: false, _cancellationTokenSource.Token));

        _isEnabled = true;
    }

    private async Task Drain(CancellationToken cancellationToken = default)
    {
        // Returns at once when idle; otherwise it re-checks every 100 ms.
        while (IsRunning)
        {
            await Task.Delay(COMPLETION_DELAY_IN_MS, cancellationToken);
        }
    }

    private void StopInternal()
    {
        // The flag makes repeated stops a no-op and skips teardown before the first Start.
        if (_isEnabled)
        {
            _isEnabled = false;

            // Cancelling signals any in-flight sync through its token before the source is
            // disposed.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();

            _scanSyncTimer?.Stop();
            _scanSyncTimer?.Dispose();
            _scanSyncTimer = null;

            _eventConfigurationSyncTimer?.Stop();
            _eventConfigurationSyncTimer?.Dispose();
            _eventConfigurationSyncTimer = null;
        }
    }

    private async Task SyncAsync<TResult>(Func<CancellationToken, Task<TResult>> syncAction, bool triggerSyncingEvent, CancellationToken cancellationToken = default)
        where TResult : SyncResult, new()
    {
        // A run stopped by either guard raises neither Syncing nor Synced.
        if (IsRunning)
        {
            return;
        }

        if (!_connectivity.IsOnline)
        {
            _logger.LogTrace("Sync attempted - device not online");
            return;
        }

        Interlocked.Increment(ref _syncsInProgress);

        SyncResult? result = null;
        try
        {
            IsRunning = true;

            if (triggerSyncingEvent)
            {
                Syncing?.Invoke(this, EventArgs.Empty);
            }

            result = await syncAction(cancellationToken);
        }
        catch (TaskCanceledException ex)
        {
            // Failures are only logged, never rethrown, and leave result null.
            _logger.LogWarning(ex, "Sync cancelled");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Sync failed");
        }
        finally
        {
            Interlocked.Decrement(ref _syncsInProgress);
            IsRunning = _syncsInProgress != 0;

            // A null result means the action threw, so a default TResult with IsSuccess false is
            // reported; a failed scan sync, for example, yields all-null counts.
            result ??= new TResult();
            result.Timestamp = DateTime.UtcNow;
            Synced?.Invoke(this, result);
        }
    }

    private async Task<ScanSyncResult> SyncScans(CancellationToken cancellationToken)
    {
        // A fresh DI scope per run disposes the job and its scoped dependencies when the run ends.
        using var scope = _serviceScopeFactory.CreateScope();
        var syncJob = scope.ServiceProvider.GetRequiredService<ScanSyncJob>();
        var result = await syncJob.SyncAsync(cancellationToken).ConfigureAwait(false);

        // IsSuccess is true whenever the job returns, even with a null result, in which case every
        // count is null.
        return new ScanSyncResult
        {
            ScansAdded = result?.ScansAdded,
            BarcodesAdded = result?.BarcodesAdded,
            ScansSent = result?.ScansSent,
            NewSyncId = result?.NewSyncId,
            IsSuccess = true
        };
    }

    private async Task<EventConfigurationSyncResult> SyncEventConfiguration(CancellationToken cancellationToken)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var syncJob = scope.ServiceProvider.GetRequiredService<EventConfigurationSyncJob>();
        var success = await syncJob.SyncAsync(cancellationToken).ConfigureAwait(false);

        // Here, success is the job's own boolean.
        return new EventConfigurationSyncResult
        {
            IsSuccess = success
        };
    }

    #region IDisposable

    /// <summary>
    /// Only the first call stops the timers. Nothing is drained, so a running sync has its token
    /// cancelled rather than being awaited.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                StopInternal();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
