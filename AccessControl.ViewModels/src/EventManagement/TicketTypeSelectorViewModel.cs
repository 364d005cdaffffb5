/*
 * Lets the user choose which ticket types of an event are allowed, over a paged and searchable
 * list, and saves that choice to the user's event configuration. Initialization points the shared
 * incremental source at the event, loads the saved settings, seeds a set of selected ids (every
 * ticket type of the event when none are saved), then subscribes a throttled search pipeline that
 * refreshes the list and copies set membership onto each loaded item. The id set is the source of
 * truth, so selections persist across searches, while item flags mirror it for loaded rows.
 * Commands toggle one item, select or clear all loaded items, and finalize by saving and
 * navigating.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using AccessControl.Core.Configuration;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.Resources;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Collections;
using AccessControl.ViewModels.Collections.Sources;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.EventManagement;
using AccessControl.ViewModels.Notifications.Scanning;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace AccessControl.ViewModels.EventManagement;

public partial class TicketTypeItemViewModel : ObservableObject
{
    /// <summary>
    /// Mirrors whether Id is in the view model's selected set; written by the refresh pipeline and
    /// the commands.
    /// </summary>
    [ObservableProperty] private bool _isSelected;
    
    public string Id { get; set; }
    public string Narrative { get; set; }
    public string SourceDescription { get; set; }
}

public class TicketTypeSelectorViewModelInitArgs
{
    public TicketTypeSelectorViewModelInitArgs(long eventId, int? areaId)
    {
        EventId = eventId;
        AreaId = areaId;
    }
    
    public long EventId { get; }
    public int? AreaId { get; }
}

public partial class TicketTypeSelectorViewModel : PageViewModel<TicketTypeSelectorViewModelInitArgs>
{
    /// <summary>
    /// Receives every search term change and feeds the refresh pipeline built during
    /// initialization.
    /// </summary>
    private readonly Subject<string> _searchTermSubject = new();
    /// <summary>
    /// Disposed on deactivation and replaced on each initialization.
    /// </summary>
    private IDisposable _fetchObserver;
    /// <summary>
    /// Selected ids across all pages and searches, including ids of items not currently loaded.
    /// </summary>
    private HashSet<string> _selectedTicketTypes;
    private readonly IMediator _mediator;
    private readonly IEventDashboardService _eventDashboardService;
    private readonly IUserEventConfigurationService _userEventConfigurationService;
    private readonly ISchedulerProvider _schedulerProvider;
    private readonly TicketTypesIncrementalSource _ticketTypesIncrementalSource;
    private readonly IOptions<TicketTypeSearchOptions> _options;
    
    public IncrementalLoadingCollection<TicketTypesIncrementalSource, TicketTypeItemViewModel> TicketTypes { get; }
    
    [ObservableProperty]
    private string _searchTerm;
    
    [ObservableProperty]
    private bool _isAllSelected;
    
    [ObservableProperty]
    private int _selectedTicketTypesCount;
    
    private long _eventId;

    public TicketTypeSelectorViewModel(
        IMediator mediator,
        IEventDashboardService eventDashboardService,
        IUserEventConfigurationService userEventConfigurationService,
        IPopupManager popupManager,
        ISchedulerProvider schedulerProvider,
        TicketTypesIncrementalSource ticketTypesIncrementalSource,
        IOptions<TicketTypeSearchOptions> options,
        ILogger<TicketTypeSelectorViewModel> logger) : base(popupManager, logger)
    {
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _eventDashboardService = eventDashboardService ?? throw new ArgumentNullException(nameof(eventDashboardService));
        _userEventConfigurationService = userEventConfigurationService ?? throw new ArgumentNullException(nameof(userEventConfigurationService));
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
        _ticketTypesIncrementalSource = ticketTypesIncrementalSource ?? throw new ArgumentNullException(nameof(ticketTypesIncrementalSource));
        _options = options ?? throw new ArgumentNullException(nameof(options));
        
        TicketTypes = new IncrementalLoadingCollection<TicketTypesIncrementalSource, TicketTypeItemViewModel>(
            source: ticketTypesIncrementalSource,
            itemsPerPage: _options.Value.PagingOptions.PageSize,
            onError: ex => PopupManager.AlertAsync(
                title: Resources.Shared.Error_Title,
                text: Resources.Shared.ApplicationException),
            loadMoreItemsTreshold: _options.Value.PagingOptions.RemainingItemsThreshold
        );
    }

    protected override bool CanReInitialize => true;

    protected override async Task HandleInitializeAsync(TicketTypeSelectorViewModelInitArgs args, CancellationToken cancellationToken = default)
    {
        var eventId = args.EventId;
        _eventId = eventId;
        // Clears items from a previously shown event before the source is retargeted.
        TicketTypes.Clear();

        // The source must know the event before any refresh runs.
        _ticketTypesIncrementalSource.EventId = eventId;

        var eventSettings = await _userEventConfigurationService.GetUserEventConfigurationAsync(eventId, cancellationToken);
        _ticketTypesIncrementalSource.EventSettings = eventSettings;

        // _eventId is set above because this helper reads it when no ids are saved.
        var selectedTicketTypesIds = await InitEventSelectedTicketTypeIds(eventSettings, cancellationToken);
        // The set drops duplicate ids, so its count is the number of distinct selected types.
        _selectedTicketTypes = new HashSet<string>(selectedTicketTypesIds);

        // StartWith triggers a first refresh without typing; the filter reads the current
        // SearchTerm property, so with a minimum length of 3 the term "ab" is dropped while "abc"
        // or an empty term passes; Throttle lets only the last term of a burst through, and
        // refreshes are skipped until the page is Initialized.
        var query = _searchTermSubject
            .StartWith((string)null)
            .Where(x => string.IsNullOrEmpty(SearchTerm) || SearchTerm.Length >= _options.Value.SearchTermOptions.MinSearchTermLenght)
            .Throttle(TimeSpan.FromMilliseconds(_options.Value.SearchTermOptions.QueryDelayInMilliseconds))
            .Where(_ => Initialized);

        // Results are observed on the main thread so collection and property updates happen there,
        // and Concat runs refreshes one after another instead of overlapping.
        _fetchObserver = _schedulerProvider
            .ObserveOnMainThread(query)
            .Select(_ => Observable.FromAsync(async () =>
            {
                await TicketTypes.RefreshAsync();
                
                // Only items loaded by this refresh get their flags set from the set.
                foreach (var ticketTypeItem in TicketTypes)
                {
                    if (_selectedTicketTypes.Contains(ticketTypeItem.Id))
                    {
                        ticketTypeItem.IsSelected = true;
                    }
                    else
                    {
                        ticketTypeItem.IsSelected = false;
                    }
                }

                IsAllSelected = CheckIsAllSelected();
                
                NotifyAboutChanges();
            }))
            .Concat()
            .Subscribe();
    }

    protected override void HandleDeactive()
    {
        // Stops search refreshes while the page is inactive; setting null makes a second
        // deactivation harmless.
        _fetchObserver?.Dispose();
        _fetchObserver = null;
        base.HandleDeactive();
    }

    partial void OnSearchTermChanged(string value)
    {
        // The source gets the term before the subject emits, so the refresh queries with the new
        // term.
        _ticketTypesIncrementalSource.SearchTerm = value;
        _searchTermSubject.OnNext(value);
    }

    [RelayCommand]
    private void ItemTapped(string id)
    {
        // The item flag and the set are flipped together to stay in sync.
        var ticketType = TicketTypes.FirstOrDefault(w => w.Id == id);
        var newIsSelected = !ticketType.IsSelected;
        ticketType.IsSelected = newIsSelected;
        
        if (newIsSelected)
        {
            _selectedTicketTypes.Add(ticketType.Id);
        }
        else
        {
            _selectedTicketTypes.Remove(ticketType.Id);

        }
        
        IsAllSelected = CheckIsAllSelected();
        
        NotifyAboutChanges();
    }

    [RelayCommand]
    private async Task FinalizeSelection()
    {
        // Null is saved when there is no search and the set size equals the collection total; with
        // a total of 12, twelve selected ids save null and eleven save a list of 11, and with a
        // search active an explicit list is always saved.
        var selectedTicketTypeIds =
            string.IsNullOrEmpty(SearchTerm) && _selectedTicketTypes.Count() == TicketTypes.Total
                ? null
                : _selectedTicketTypes.ToList();
        
        // On a failed save the error is shown, and navigation below still runs.
        var saveResult = await _userEventConfigurationService.SaveEventAllowedTicketsConfigurationAsync(_eventId, selectedTicketTypeIds);
        if (!saveResult.IsSuccess)
        {
            await HandleErrorResultAsync(saveResult.ToResult());
        }

        // With a search active, the term is cleared and this page is requested again for the same
        // event; otherwise the dashboard is shown.
        if (!string.IsNullOrEmpty(SearchTerm))
        {
            SearchTerm = null;
            await _mediator.Publish(new TicketTypeSelectionViewRequested(_eventId));
        }
        else
        {
            await _mediator.Publish(new EventDashboardViewRequested());
        }
    }
    
    [RelayCommand]
    private async Task SelectAll()
    {
        // Every page is loaded first so all items matching the current term are present; with a
        // search, only matching ids are added.
        await LoadAllTicketTypeItems();

        foreach (var ticketTypeItem in TicketTypes)
        {
            ticketTypeItem.IsSelected = true;
            _selectedTicketTypes.Add(ticketTypeItem.Id);
        }
        
        IsAllSelected = true;
        
        NotifyAboutChanges();
    }
    
    [RelayCommand]
    private async Task DeselectAll()
    {
        // Only ids of loaded items are removed, so selected ids hidden by a search stay selected.
        await LoadAllTicketTypeItems();

        foreach (var ticketTypeItem in TicketTypes)
        {
            ticketTypeItem.IsSelected = false;
            _selectedTicketTypes.Remove(ticketTypeItem.Id);
        }
        
        IsAllSelected = false;
        
        NotifyAboutChanges();
    }
    
    private void NotifyAboutChanges()
    {
        // The property setter only notifies on change; the explicit calls below raise both
        // notifications even when the values did not change.
        SelectedTicketTypesCount = _selectedTicketTypes.Count();
        OnPropertyChanged(nameof(SelectedTicketTypesCount));
        OnPropertyChanged(nameof(IsAllSelected));
    }

    private async Task LoadAllTicketTypeItems()
    {
        // Each call fetches the next page until the source reports no more.
        while (TicketTypes.HasMoreItems)
        {
            await TicketTypes.LoadMoreItemsAsync();
        }
    }
    
    private async Task<IList<string>> InitEventSelectedTicketTypeIds(
        UserEventConfiguration eventSettings, 
        CancellationToken cancellationToken)
    {
        // Without saved ids every ticket type of the event starts selected; if that lookup fails
        // the set starts empty.
        if (eventSettings?.TicketTypeIds is null)
        {
            var result = await _eventDashboardService.GetTicketTypesByEventIdAsync(_eventId, cancellationToken: cancellationToken);
            return result.IsSuccess
                ? result.Value.Item2.Select(i => i.Id).ToArray()
                : new List<string>();
        }
        
        // Saved ids are used as stored.
        return eventSettings.TicketTypeIds!;
    }
    
    private bool CheckIsAllSelected()
    {
        // Without a search the set size is compared with the total count; with a search it is true
        // when every loaded item is selected, including when none are loaded, even if other ticket
        // types are not selected.
        if (string.IsNullOrEmpty(SearchTerm))
        {
            return _selectedTicketTypes.Count() == TicketTypes.Total;
        }

        return TicketTypes.All(tt => _selectedTicketTypes.Contains(tt.Id));
    }
}
