/*
 * Lets the user pick which events to include, with search, select-all and deselect-all.
 * Initialisation loads every event into a local list and seeds the selection from pre-selected
 * ids. It then subscribes a throttled search pipeline that refreshes the paged Events collection
 * on the main thread. Setting SearchTerm passes the term to the source and to the subject that
 * feeds that pipeline. Saving publishes a back request carrying either the chosen events or a flag
 * meaning all of them.
 */
using AccessControl.Core.Configuration;
using AccessControl.Data.Model;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Collections;
using AccessControl.ViewModels.Collections.Sources;
using AccessControl.ViewModels.Extensions;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.Scanning;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace AccessControl.ViewModels.Scan;

/// <summary>
/// Ids to pre-select; null or empty means every event starts selected.
/// </summary>
public class EventSelectorViewModelInitArgs
{
    public EventSelectorViewModelInitArgs(IEnumerable<long> preSelectedEventIds)
    {
        PreSelectedEventIds = preSelectedEventIds;
    }

    public IEnumerable<long> PreSelectedEventIds { get; }
}

public partial class EventSelectorViewModel : PageViewModel<EventSelectorViewModelInitArgs>
{
    private readonly IMediator _mediator;
    private readonly EventSelectorIncrementalSource _eventIncrementalSource;
    private readonly ISchedulerProvider _schedulerProvider;
    private IDisposable? _fetchObserver;
    private readonly IOptions<EventSelectorOptions> _options;
    /// <summary>
    /// Full event list loaded at initialisation; ItemTapped resolves ids against it, and SaveEvents
    /// compares the selection count with it.
    /// </summary>
    private List<Event> _allEvents = new();
    /// <summary>
    /// Feeds search term changes into the refresh pipeline built in HandleInitializeAsync.
    /// </summary>
    private readonly Subject<string> _searchTermSubject = new();

    [ObservableProperty]
    private string _searchTerm;

    [ObservableProperty]
    private ObservableCollection<object> _selectedEvents = new();

    public EventSelectorViewModel(
        EventSelectorIncrementalSource eventIncrementalSource,
        IMediator mediator,
        IPopupManager popupManager,
        ISchedulerProvider schedulerProvider,
        IOptions<EventSelectorOptions> options,
        ILogger<EventSelectorViewModel> logger)
        : base(popupManager, logger)
    {
        _mediator = mediator;
        _eventIncrementalSource = eventIncrementalSource;
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
        _options = options ?? throw new ArgumentNullException(nameof(options));

        // A load error raises a generic alert instead of throwing; the page size and
        // remaining-items threshold come from options.
        Events = new IncrementalLoadingCollection<EventSelectorIncrementalSource, Event>(
            eventIncrementalSource,
            options.Value.PagingOptions.PageSize,
            ex =>
            {
                _ = AlertAsync(Resources.Shared.Error_Title, Resources.Shared.ApplicationException);
            },
            options.Value.PagingOptions.RemainingItemsThreshold);
    }

    /// <summary>
    /// True when every event that GetFilteredEvents returns is selected, so also true when that
    /// list is empty.
    /// </summary>
    public bool IsAllSelected { get => GetFilteredEvents().All(SelectedEvents.Contains); }

    public IncrementalLoadingCollection<EventSelectorIncrementalSource, Event> Events { get; }

    protected override bool CanReInitialize => true;

    protected override async Task HandleInitializeAsync(
        EventSelectorViewModelInitArgs args,
        CancellationToken cancellationToken = default)
    {
        // This may fire OnSearchTermChanged before the pipeline below subscribes; the subject does
        // not replay, so StartWith supplies the first value instead.
        SearchTerm = string.Empty;

        // The filter checks the current SearchTerm, not the emitted value: with a minimum of 3,
        // "ab" is dropped while "abc" or an empty box passes. Only the last term after the quiet
        // period goes on, and only once the page is initialised.
        IObservable<string> observer = _searchTermSubject
                .StartWith((string)null!)
                .Where(_ => string.IsNullOrEmpty(SearchTerm) || (SearchTerm!.Length >= _options.Value.SearchTermOptions.MinSearchTermLenght))
                .Throttle(TimeSpan.FromMilliseconds(_options.Value.SearchTermOptions.QueryDelayInMilliseconds))
                .Where(_ => Initialized);

        (_, var events) = await _eventIncrementalSource.GetPagedItemsAsync(0, int.MaxValue, CancellationToken.None);
        _allEvents = events!.ToList();
        await Events.RefreshAsync();

        // Clearing first makes re-initialisation replace the old selection rather than add to it;
        // ids with no matching event are ignored.
        SelectedEvents.Clear();
        if (args.PreSelectedEventIds is null || !args.PreSelectedEventIds.Any())
        {
            SelectedEvents.AddRange(_allEvents);
        }
        else
        {
            SelectedEvents.AddRange(_allEvents.Where(w => args.PreSelectedEventIds.Contains(w.Id)));
        }

        OnPropertyChanged(nameof(IsAllSelected));

        // Re-initialisation is allowed, so the old subscription is disposed to avoid duplicate
        // refreshes.
        _fetchObserver?.Dispose();
        // Concat waits for each refresh to finish before starting the next, so refreshes never
        // overlap.
        _fetchObserver = _schedulerProvider
                .ObserveOnMainThread(observer)
                .Select(_ => Observable.FromAsync(async () =>
                {
                    await Events.RefreshAsync();
                    OnPropertyChanged(nameof(IsAllSelected));
                }))
                .Concat()
                .Subscribe();
    }

    [RelayCommand]
    private void ItemTapped(long id)
    {
        if (_allEvents.FirstOrDefault(x => x.Id == id) is not { } evnt)
        {
            return;
        }

        // Toggles membership; unknown ids were already ignored above.
        lock (SelectedEvents)
        {
            if (SelectedEvents.Contains(evnt))
            {
                _ = SelectedEvents.Remove(evnt);
            }
            else
            {
                SelectedEvents.Add(evnt);
            }
        }

        OnPropertyChanged(nameof(IsAllSelected));
    }

    [RelayCommand]
    private async Task SaveEvents()
    {
        // Equal counts are read as everything selected, which is published as null events with the
        // all flag set instead of the list.
        if (SelectedEvents.Count == _allEvents.Count)
        {
            await _mediator.Publish(new EventSelectorViewBackRequested(null, true));
        }
        else
        {
            await _mediator.Publish(new EventSelectorViewBackRequested(SelectedEvents.OfType<Event>(), false));
        }
    }

    [RelayCommand]
    private void SelectAll()
    {
        // Adds only missing events, leaving selections outside the filtered list untouched.
        foreach (var item in GetFilteredEvents())
        {
            if (!SelectedEvents.Contains(item))
            {
                SelectedEvents.Add(item);
            }
        }

        OnPropertyChanged(nameof(IsAllSelected));
    }

    [RelayCommand]
    private void DeselectAll()
    {
        foreach (var item in GetFilteredEvents())
        {
            if (SelectedEvents.Contains(item))
            {
                SelectedEvents.Remove(item);
            }
        }

        OnPropertyChanged(nameof(IsAllSelected));
    }

    /// <summary>
    /// Waits synchronously for one int.MaxValue page holding every item the source yields for the
    /// SearchTerm it last received.
    /// </summary>
    private List<Event> GetFilteredEvents()
    {
        return _eventIncrementalSource.GetPagedItemsAsync(0, int.MaxValue, System.Threading.CancellationToken.None)
            .ConfigureAwait(false)
            .GetAwaiter()
            .GetResult().data!.ToList();
    }

    partial void OnSearchTermChanged(string value)
    {
        // The source gets the term before the subject fires, so the throttled refresh later
        // queries with it.
        _eventIncrementalSource.SearchTerm = value;
        _searchTermSubject.OnNext(value);
    }
}
