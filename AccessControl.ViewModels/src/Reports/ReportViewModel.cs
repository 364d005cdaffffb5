/*
 * Base for report pages. It holds the date filter choice, exposes the shared report context's
 * configuration, and has commands that request event, area or entrance selection through MediatR.
 * On activation it reloads the configuration, then subscribes to date filter changes and to syncs
 * that added data. Each trigger runs the subclass's ReloadReportAsync on a background task, one at
 * a time. Deactivation disposes the subscription and bumps a version counter, so an activation
 * that is still pending gives up.
 */
using AccessControl.Core.Providers;
using AccessControl.Data.Model;
using AccessControl.Resources.Report;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Notifications.Scanning;
using AccessControl.ViewModels.Reports.Context;
using AccessControl.ViewModels.Reports.Model;
using AccessControl.ViewModels.Scan;
using AccessControl.ViewModels.Sync;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using AccessControl.ViewModels.Notifications.EventManagement;

namespace AccessControl.ViewModels.Reports;

#nullable restore
public abstract partial class ReportViewModel : PageViewModelWithCancellation<Empty>
{
    private readonly IPopupManager _popupManager;
    private readonly IMediator _mediator;
    private readonly IReportContext _reportContext;
    private readonly ISyncScheduler _syncScheduler;
    private readonly ISchedulerProvider _schedulerProvider;
    private readonly SyncPanelViewModel _syncSettings;

    /// <summary>
    /// Created by HandleActivate and disposed by HandleDeactive; it is null while inactive.
    /// </summary>
    private IDisposable? _reloadObserver;

    /// <summary>
    /// Bumped by every activation and deactivation. An activation compares its own captured value
    /// after awaiting, to detect that it was superseded.
    /// </summary>
    private int _activationVersion;

    /// <summary>
    /// A change raises notifications for IsAllSelected and IsTodaySelected. It also runs
    /// OnSelectedDateFilterChanged, which feeds the reload stream.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAllSelected))]
    [NotifyPropertyChangedFor(nameof(IsTodaySelected))]
    private ReportDataFilterTypeViewModel _selectedDateFilter;

    [ObservableProperty]
    protected bool _isInProgress;

    /// <summary>
    /// Emits each new filter type. A Subject does not replay, so values emitted while no
    /// subscription exists are lost.
    /// </summary>
    private readonly Subject<ReportDateFilterType> _selectedDateFilterSubject = new();

    /// <summary>
    /// Reads through to the context on every access, so a swapped configuration is seen at once.
    /// Bindings learn of the change only when PropertyChanged is raised, as HandleActivate does.
    /// </summary>
    public ScanConfiguration ScanConfiguration => _reportContext.ScanConfiguration;

    public SyncPanelViewModel SyncSettings => _syncSettings;

    public IReadOnlyList<ReportDataFilterTypeViewModel> DateFilterOptions { get; }

    public ReportViewModel(
        IPopupManager popupManager,
        IMediator mediator,
        IReportContext reportContext,
        ISyncScheduler syncScheduler,
        ISchedulerProvider schedulerProvider,
        SyncPanelViewModel syncSettings,
        ILogger logger)
        : base(popupManager, logger)
    {
        _popupManager = popupManager ?? throw new ArgumentNullException(nameof(popupManager));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _reportContext = reportContext ?? throw new ArgumentNullException(nameof(reportContext));
        _syncScheduler = syncScheduler ?? throw new ArgumentNullException(nameof(syncScheduler));
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
        _syncSettings = syncSettings ?? throw new ArgumentNullException(nameof(syncSettings));

        // The list holds exactly one option per filter type, which SwitchToAll and SwitchToToday
        // rely on through Single.
        DateFilterOptions = new List<ReportDataFilterTypeViewModel>
        {
            new ReportDataFilterTypeViewModel(ReportDateFilterType.None, Report.ReportDateFilterType_All),
            new ReportDataFilterTypeViewModel(ReportDateFilterType.Today, Report.ReportDateFilterType_Today),
        };
        // Setting the field directly skips OnSelectedDateFilterChanged, so nothing goes to the
        // subject here. The initial filter reaches the reload stream through StartWith instead.
        _selectedDateFilter = DateFilterOptions.First();
        OnPropertyChanged(nameof(SelectedDateFilter));
    }

    protected override Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default) => Task.CompletedTask;

    protected override async void HandleActivate()
    {
        base.HandleActivate();
        // For example, activation makes the counter 1 and a deactivation during the await makes it
        // 2. The check then sees 1 != 2 and no subscription is made.
        var activation = ++_activationVersion;
        await ScanConfiguration.ReloadAsync(false);
        if (activation != _activationVersion)
        {
            return;
        }
        // The three commands' CanExecute predicates read ScanConfiguration, so they are
        // re-evaluated after the reload.
        OnPropertyChanged(nameof(ScanConfiguration));
        SelectAreaCommand.NotifyCanExecuteChanged();
        SelectEntranceCommand.NotifyCanExecuteChanged();
        SelectEventCommand.NotifyCanExecuteChanged();

        // Merges two triggers. The first is the current filter, via StartWith, plus later filter
        // changes, all dropped until Initialized. The second is each successful ScanSyncResult
        // with ScansAdded or BarcodesAdded above 0, so a sync adding 0 of both triggers nothing.
        var reloadObserver = Observable.Merge(
            _selectedDateFilterSubject
                .StartWith(SelectedDateFilter.FilterType)
                .Where(_ => Initialized)
                .Select(_ => new object()),
            Observable.FromEventPattern<SyncResult>(_syncScheduler, nameof(ISyncScheduler.Synced))
                .Where(evt => evt.EventArgs is ScanSyncResult scanSyncResult && evt.EventArgs.IsSuccess && (scanSyncResult.ScansAdded > 0 || scanSyncResult.BarcodesAdded > 0))
                .Select(_ => new object()));

        // FromAsync defers each reload until Concat subscribes to it, and Concat starts the next
        // only after the previous completes, so reloads never overlap. ActiveCancellationToken is
        // read at the moment each reload starts.
        _reloadObserver = _schedulerProvider.ObserveOnMainThread(reloadObserver)
            .Select(a => Observable.FromAsync(_ => ReloadReportInternalAsync(ActiveCancellationToken!.Value)))
            .Concat()
            .Subscribe();
    }

    protected override void HandleDeactive()
    {
        base.HandleDeactive();
        // Stops reloads while the page is inactive. The subscription may not exist yet if
        // HandleActivate is still awaiting the configuration reload.
        _activationVersion++;
        _reloadObserver?.Dispose();
        _reloadObserver = null;
    }

    /// <summary>
    /// Runs the subclass's reload on the thread pool inside a loading popup scope that is disposed
    /// even on failure. If the token is already cancelled, Task.Run never starts the work.
    /// </summary>
    private async Task ReloadReportInternalAsync(CancellationToken cancellationToken)
    {
        OnPropertyChanged(nameof(IsInProgress));

        await Task.Run(async () =>
        {
            using var _ = _popupManager.Loading();
            await ReloadReportAsync(cancellationToken);
        }, cancellationToken);
    }

    /// <summary>
    /// Each report page fetches its data here. It is called off the main thread, one call at a
    /// time.
    /// </summary>
    protected abstract Task ReloadReportAsync(CancellationToken cancellationToken);

    public bool CanSelectEvent =>
        !IsInProgress &&
        ScanConfiguration.CanConvert<EventScanConfiguration>();

    [RelayCommand(CanExecute = nameof(CanSelectEvent))]
    private async Task SelectEventAsync()
    {
        if (ScanConfiguration.TryConvert<EventScanConfiguration>(out var eventScanConfiguration))
        {
            // The ids come from a lazy Select, so they are read from Events only when a handler
            // enumerates them. A null Events sends null.
            var eventIds = eventScanConfiguration.Events?.Select(e => e.Id);
            await _mediator.Publish(new EventSelectorViewRequested(eventIds));
        }
    }

    public bool CanSelectArea =>
        !IsInProgress &&
        ScanConfiguration.CanConvert<AreaScanConfiguration>();

    [RelayCommand(CanExecute = nameof(CanSelectArea))]
    private async Task SelectAreaAsync()
    {
        if (ScanConfiguration.TryConvert<AreaScanConfiguration>(out var areaScanConfiguration))
        {
            // The area id is null when no area is configured yet.
            await _mediator.Publish(new AreaSelectionViewRequested(areaScanConfiguration.AreaId));
        }
    }

    /// <summary>
    /// Unlike CanSelectArea, this also requires an area id, which the entrance request needs.
    /// </summary>
    public bool CanSelectEntrance =>
        !IsInProgress &&
        ScanConfiguration.TryConvert<AreaScanConfiguration>(out var areaScanConfiguration) &&
        areaScanConfiguration.AreaId != null;

    [RelayCommand(CanExecute = nameof(CanSelectEntrance))]
    private async Task SelectEntranceAsync()
    {
        if (ScanConfiguration.TryConvert<AreaScanConfiguration>(out var areaScanConfiguration))
        {
            // GetValueOrDefault yields 0 for a null area id; CanSelectEntrance normally keeps that
            // case disabled.
            await _mediator.Publish(new EntranceSelectionViewRequested(areaScanConfiguration.AreaId.GetValueOrDefault(), areaScanConfiguration.EntranceId));
        }
    }

    /// <summary>
    /// Takes effect only for an event configuration and does nothing otherwise. A null collection
    /// is stored as given.
    /// </summary>
    public void SelectEvents(IReadOnlyCollection<Event>? events)
    {
        if (ScanConfiguration.TryConvert<EventScanConfiguration>(out var eventScanConfiguration))
        {
            eventScanConfiguration.Events = events!;
        }
    }

    /// <summary>
    /// Takes effect only for an area configuration, and null is stored as given.
    /// </summary>
    public void SelectArea(Area? area)
    {
        if (ScanConfiguration.TryConvert<AreaScanConfiguration>(out var configuration))
        {
            configuration.Area = area;
        }
    }

    /// <summary>
    /// Takes effect only for an area configuration, and null is stored as given.
    /// </summary>
    public void SelectEntrance(Entrance? entrance)
    {
        if (ScanConfiguration.TryConvert<AreaScanConfiguration>(out var configuration))
        {
            configuration.Entrance = entrance;
        }
    }

    public bool IsAllSelected => SelectedDateFilter.FilterType == ReportDateFilterType.None;
    public bool IsTodaySelected => SelectedDateFilter.FilterType == ReportDateFilterType.Today;

    /// <summary>
    /// Picking the filter already selected triggers no reload, because the generated setter skips
    /// equal values.
    /// </summary>
    [RelayCommand]
    private void SwitchToAll() => SelectedDateFilter = DateFilterOptions.Single(fo => fo.FilterType == ReportDateFilterType.None);

    [RelayCommand]
    private void SwitchToToday() => SelectedDateFilter = DateFilterOptions.Single(fo => fo.FilterType == ReportDateFilterType.Today);


    /// <summary>
    /// Runs after each change. The value reaches ReloadReportAsync only while the activation's
    /// subscription exists and Initialized is true.
    /// </summary>
    partial void OnSelectedDateFilterChanged(ReportDataFilterTypeViewModel value) => _selectedDateFilterSubject.OnNext(value.FilterType);
}
