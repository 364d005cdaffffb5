/*
 * Drives an event search page where the filters (search term, start and end dates, promoter and
 * partner site) are written into a shared incremental source and also pushed through Rx subjects.
 * Initialization combines the latest value of each subject, throttles the result and turns it into
 * one refresh of the paged Events collection at a time. Deactivation disposes that pipeline.
 * Selection commands fill SelectedEvents, and finishing the selection publishes the events,
 * de-duplicated by ShowCode, through the mediator, which also carries back and promoter
 * navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using AccessControl.Core.Configuration.Selection;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Collections;
using AccessControl.ViewModels.Collections.Sources;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.DownloadItemSelection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Resources = AccessControl.Resources;

namespace AccessControl.ViewModels.DownloadItemSelection;

public partial class EventSearchViewModel : PageViewModelWithCancellation<Empty>
{
    /// <summary>
    /// Shared with Events: the filter handlers set this source's properties before their subject
    /// fires, so a refresh reads the new filter values.
    /// </summary>
    private readonly EventSearchIncrementalSource      _searchIncrementalSource;
    private readonly IUserProvider                     _userProvider;
    private readonly Infrastructure.ISchedulerProvider    _schedulerProvider;
    private readonly IMediator                         _mediator;
    private readonly IOptions<EventSearchOptions>      _options;
    /// <summary>
    /// These subjects only decide when a refresh happens; the filter values themselves travel
    /// through the incremental source.
    /// </summary>
    private readonly Subject<string>                   _searchTermSubject = new();
    private readonly Subject<DateTime>                 _startSubject      = new();
    private readonly Subject<DateTime>                 _endSubject        = new();
    private readonly Subject<int?>                     _promoterSubject   = new();
    private readonly Subject<int>                      _partnerSiteSubject = new();
    private readonly ObservableCollection<PartnerSiteListItemViewModel> _partnerSites;
    /// <summary>
    /// Holds the refresh pipeline built in HandleInitializeAsync so HandleDeactive can stop it.
    /// </summary>
    private          IDisposable?                      _fetchObserver;

    [ObservableProperty]
    private PromoterSearchResultItemViewModel? _selectedPromoter;

    public IncrementalLoadingCollection<EventSearchIncrementalSource, EventSearchResultItemViewModel> Events { get; }

    [ObservableProperty]
    private string? _searchTerm;

    [ObservableProperty]
    private DateTime _start;

    [ObservableProperty]
    private DateTime _end;

    [ObservableProperty]
    private PartnerSiteListItemViewModel? _selectedPartnerSite;

    public ReadOnlyObservableCollection<PartnerSiteListItemViewModel> PartnerSites { get; }

    public ObservableCollection<object> SelectedEvents { get; set; } = new();

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SelectAllEventsCommand))]
    private bool _isAllEventsSelected;

    [ObservableProperty]
    private int _selectedEventsCount;

    [ObservableProperty]
    private bool _hasNoEvents;

    /// <summary>
    /// The property body creates a new command on each read; it publishes a null selection to go
    /// back.
    /// </summary>
    public ICommand GoBackCommand => new RelayCommand(
        async () => await _mediator.Publish(new DownloadItemSelectionViewRequested(null)));

    /// <summary>
    /// For example, with a threshold of 500, a Total of 120 and nothing all-selected this is true;
    /// a Total of 0 or of 500 or more makes it false. Events_PropertyChanged re-raises it when
    /// Total changes.
    /// </summary>
    public bool CanSelectAll => Events.Total > 0 && Events.Total < _options.Value.SelectAllThreshold && !IsAllEventsSelected;

    public EventSearchViewModel(
        EventSearchIncrementalSource        searchIncrementalSource,
        IUserProvider                          userProvider,
        Infrastructure.IPopupManager             popupManager,
        Infrastructure.ISchedulerProvider        schedulerProvider,
        IMediator                              mediator,
        IOptions<EventSearchOptions>           options,
        ILogger<EventSearchViewModel>          logger) : base(popupManager, logger)
    {
        _searchIncrementalSource = searchIncrementalSource ?? throw new ArgumentNullException(nameof(searchIncrementalSource));
        _userProvider            = userProvider            ?? throw new ArgumentNullException(nameof(userProvider));
        _schedulerProvider       = schedulerProvider       ?? throw new ArgumentNullException(nameof(schedulerProvider));
        _mediator                = mediator                ?? throw new ArgumentNullException(nameof(mediator));
        _options                 = options                 ?? throw new ArgumentNullException(nameof(options));

        // With no logged-in user or no partner sites the list is empty, SelectedPartnerSite stays
        // null and the partner site stream later starts at 0.
        var partnerSites = _userProvider.LoggedInUser?.PartnerSites?.Select(w => new PartnerSiteListItemViewModel
                                        {
                                            Name = w.Name,
                                            Id   = w.Id
                                        }) ?? new List<PartnerSiteListItemViewModel>();

        // Any paging error shows only the generic error alert; the exception itself is not shown.
        Events = new IncrementalLoadingCollection<EventSearchIncrementalSource, EventSearchResultItemViewModel>(
                    searchIncrementalSource,
                    _options.Value.PagingOptions.PageSize,
                    ex => PopupManager.AlertAsync(Resources.Shared.Error_Title, Resources.Shared.ApplicationException),
                    _options.Value.PagingOptions.RemainingItemsThreshold);

        PartnerSites      = new ReadOnlyObservableCollection<PartnerSiteListItemViewModel>(
                            _partnerSites = new ObservableCollection<PartnerSiteListItemViewModel>(partnerSites));
        // Through OnSelectedPartnerSiteChanged, this also writes the first site's Id into the
        // search source.
        SelectedPartnerSite = PartnerSites.FirstOrDefault();

        // Initialize with a default promoter
        SetPromoter(null);

        // Removed again in Dispose.
        Events.PropertyChanged += Events_PropertyChanged;
    }

    // Allows external code to set the promoter
    public void SetPromoter(PromoterSearchResultItemViewModel? promoter)
    {
        // If passed null, use a default
        if (promoter == null)
        {
            promoter = GetDefaultPromoter();
        }
        
        // This is set first, so SelectedPromoter is never null once the constructor has run, and
        // HandleInitializeAsync can seed the promoter stream from its Id.
        SelectedPromoter = promoter;
        
        // Update the search source with the promoter ID
        _searchIncrementalSource.PromoterId = promoter.Id;
        
        // Trigger search with the new promoter
        _promoterSubject.OnNext(promoter.Id);
    }

    protected override bool CanReInitialize => true;

    protected override Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default)
    {
        // The page can be initialized again, so earlier results and selections are cleared first.
        SelectedEvents.Clear();
        Events.Clear();

        // These setters push onto the subjects before the pipeline below subscribes, and a Subject
        // drops values sent before a subscription exists. That is why every stream is seeded with
        // StartWith.
        Start         = DateTime.Now;
        End           = DateTime.Now.AddDays(14);
        IsAllEventsSelected = false;

        // The filter checks the SearchTerm property, not the emitted value. With a minimum of 3,
        // "ab" is dropped, while "" and "abc" pass, so clearing the box searches again.
        var searchTermSearchObservable = _searchTermSubject.StartWith(string.Empty)
                                                              .Where(x => string.IsNullOrEmpty(SearchTerm) ||
                                                                          SearchTerm!.Length >= _options.Value.SearchTermOptions.MinSearchTermLenght);
        var startObservable     = _startSubject.StartWith(Start);
        var endObservable       = _endSubject.StartWith(End);
        var promoterObservable  = _promoterSubject.StartWith(SelectedPromoter!.Id);
        var partnerSiteObservable = _partnerSiteSubject.StartWith(SelectedPartnerSite?.Id ?? 0);

        // CombineLatest emits only once every stream has a value, which StartWith guarantees.
        // Throttle then waits for a quiet period, so typing "abc" quickly causes a single refresh.
        // Emissions arriving before the page reports Initialized are discarded.
        var searchObservable = searchTermSearchObservable.CombineLatest(
                                                             startObservable,
                                                             endObservable,
                                                             promoterObservable,
                                                             partnerSiteObservable)
                                                         .Throttle(TimeSpan.FromMilliseconds(_options.Value.SearchTermOptions.QueryDelayInMilliseconds))
                                                         .Where(_ => this.Initialized);

        // FromAsync defers each RefreshAsync call until Concat subscribes to it, so refreshes run
        // one after another on the main thread and never overlap.
        _fetchObserver = _schedulerProvider.ObserveOnMainThread(searchObservable)
                        .Select(_ => Observable.FromAsync(() => Events.RefreshAsync()))
                        .Concat()
                        .Subscribe();

        return Task.CompletedTask;
    }

    protected override void HandleDeactive()
    {
        // Disposing also drops any throttled refresh still pending; setting the field to null
        // makes a second call harmless.
        _fetchObserver?.Dispose();
        _fetchObserver = null;
        base.HandleDeactive();
    }
    
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (disposing)
        {
            Events.PropertyChanged -= Events_PropertyChanged;
        }
    }

    private void Events_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only Total affects the empty flag and whether select-all is allowed.
        if (e.PropertyName == nameof(Events.Total))
        {
            HasNoEvents = Events.Total == 0;
            OnPropertyChanged(nameof(CanSelectAll));
            SelectAllEventsCommand.NotifyCanExecuteChanged();
        }
    }

    partial void OnSearchTermChanged(string? value)
    {
        // The source is updated before OnNext so that the refresh this change triggers already
        // searches with the new term.
        _searchIncrementalSource.SearchTerm = value;
        _searchTermSubject.OnNext(value);
    }

    partial void OnStartChanged(DateTime value)
    {
        _searchIncrementalSource.StartDate = value;
        _startSubject.OnNext(value);
    }

    partial void OnEndChanged(DateTime value)
    {
        _searchIncrementalSource.EndDate = value;
        _endSubject.OnNext(value);
    }

    partial void OnSelectedPartnerSiteChanged(PartnerSiteListItemViewModel? value)
    {
        // Same order as the other filters: source first, then the subject.
        _searchIncrementalSource.PartnerSiteId = value!.Id;
        _partnerSiteSubject.OnNext(value.Id);
    }

    [RelayCommand(CanExecute = nameof(CanSelectAll))]
    private async Task SelectAllEvents()
    {
        // Loads every remaining page, so the copy below covers all results rather than only the
        // pages loaded so far.
        if (Events.Total < _options.Value.SelectAllThreshold)
        {
            while (Events.HasMoreItems)
            {
                await Events.LoadMoreItemsAsync();
            }
        }

        // The copy follows the order of Events, replacing whatever was selected before.
        SelectedEvents.Clear();
        
        // Add all events from the Events collection to SelectedEvents
        foreach (var evt in Events)
        {
            SelectedEvents.Add(evt);
        }

        // This also re-evaluates SelectAllEventsCommand, which now becomes disabled because
        // CanSelectAll requires IsAllEventsSelected to be false.
        IsAllEventsSelected = true;
    }

    [RelayCommand]
    private void DeselectAllEvents()
    {
        SelectedEvents.Clear();
        IsAllEventsSelected = false;
    }

    [RelayCommand]
    private async Task FinalizeSelection()
    {
        // Keeps the first event for each ShowCode. For example, selections with codes A, B, A
        // produce A, B. The cast throws if an item in SelectedEvents is not an
        // EventSearchResultItemViewModel.
        var selectedEvents = new List<EventSearchResultItemViewModel>();
        foreach (var item in SelectedEvents)
        {
            var eventItem = (EventSearchResultItemViewModel) item;
            var existingItem = selectedEvents.Any(x => x.ShowCode == eventItem.ShowCode);
            if (!existingItem)
            {
                selectedEvents.Add(eventItem);
            }
        }

        await _mediator.Publish(new DownloadItemSelectionViewRequested(selectedEvents));
    }

    [RelayCommand]
    private async Task SelectPromoter()
    {
        await _mediator.Publish(new PromoterSearchViewRequested());
    }

    [RelayCommand]
    private void SelectToday()
    {
        // Both dates become midnight today. Each setter pushes onto its subject, and the throttle
        // merges them into one refresh.
        Start = DateTime.Today;
        End   = Start;
    }

    [RelayCommand]
    private void EventSelectionChanged()
    {
        // The view runs this command to report selection changes. The explicit notification fires
        // even when the count did not change.
        SelectedEventsCount = SelectedEvents.Count;
        OnPropertyChanged(nameof(SelectedEventsCount));
    }

    // Helper method to get a default promoter
    private static PromoterSearchResultItemViewModel GetDefaultPromoter()
    {
        // Return an "All Promoters" option
        return new PromoterSearchResultItemViewModel(
            0, 
            Resources.DownloadItemSelection.EventSearch.ListItem_All_Promoters);
    }
}
