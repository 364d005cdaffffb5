/*
 * A page view model that lets the user filter a paged list of area configurations by search term,
 * promoter and partner site, then publishes the chosen item through the mediator. Each filter
 * change is written onto the shared incremental source and also pushed into its own subject.
 * HandleInitializeAsync combines the three subjects, throttles them and refreshes the list on the
 * main thread, one refresh at a time. HandleDeactive disposes that pipeline, so filter changes
 * trigger no reloads until the page is initialized again.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;

using AccessControl.Core.Configuration.Selection;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Models;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Collections;
using AccessControl.ViewModels.Collections.Sources;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.DownloadItemSelection;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using MediatR;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using Shared = AccessControl.Resources.Shared;

namespace AccessControl.ViewModels.DownloadItemSelection;

public partial class AreaConfigurationSearchViewModel : PageViewModelWithCancellation<Empty> {
    #region Fields
    private readonly AreaConfigurationSearchIncrementalSource _searchIncrementalSource;
    private readonly IUserProvider _userProvider;
    private readonly ISchedulerProvider _schedulerProvider;
    private readonly IMediator _mediator;
    private readonly IOptions<EventSearchOptions> _options;

    /// <summary>
    /// Created in HandleInitializeAsync and released in HandleDeactive; it is null while the page
    /// is inactive.
    /// </summary>
    private IDisposable? _fetchObserver;

    /// <summary>
    /// The pipeline ignores the values these subjects emit and uses them only as triggers; the
    /// refresh reads the filters already stored on _searchIncrementalSource.
    /// </summary>
    private readonly Subject<string> _searchTermSubject = new();
    private readonly Subject<int?> _promoterSubject = new();
    private readonly Subject<int> _partnerSiteSubject = new();
    #endregion Fields

    #region Observable Properties
    [ObservableProperty]
    private PromoterSearchResultItemViewModel _selectedPromoter = default!;

    [ObservableProperty]
    private string _searchTerm = default!;

    [ObservableProperty]
    private PartnerSiteListItemViewModel _selectedPartnerSite = default!;
    #endregion Observable Properties

    #region Observable Properties
    [ObservableProperty]
    private bool _hasNoEvents;
    #endregion Observable Properties

    #region Collection properties
    private readonly ObservableCollection<PartnerSiteListItemViewModel> _partnerSites;
    #endregion Collection properties

    #region Public properties
    public IncrementalLoadingCollection<AreaConfigurationSearchIncrementalSource, AreaConfigurationListItem> AreaConfigurations { get; }
    public ReadOnlyObservableCollection<PartnerSiteListItemViewModel> PartnerSites { get; }

    public object? SelectedAreaConfiguration { get; set; }
    #endregion Public properties

    #region Commands
    /// <summary>
    /// Each read of the property builds a new command, which publishes a request to return to
    /// download-item selection with a null argument.
    /// </summary>
    public ICommand GoBackCommand => new RelayCommand(
        async () => {
            await _mediator.Publish(new DownloadItemSelectionViewRequested(null));
        });
    #endregion Commands

    #region Constructors
    public AreaConfigurationSearchViewModel(
        AreaConfigurationSearchIncrementalSource searchIncrementalSource,
        IUserProvider userProvider,
        IPopupManager popupManager,
        ISchedulerProvider schedulerProvider,
        IMediator mediator,
        IOptions<EventSearchOptions> options,
        ILogger<AreaConfigurationSearchViewModel> logger) : base(popupManager, logger) {

        _searchIncrementalSource = searchIncrementalSource ?? throw new ArgumentNullException(nameof(searchIncrementalSource));
        _userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _options = options ?? throw new ArgumentNullException(nameof(options));

        // A missing user or a null PartnerSites list yields an empty sequence, so the site list
        // starts empty.
        var partnerSites = _userProvider.LoggedInUser?.PartnerSites?
            .Select(w => new PartnerSiteListItemViewModel { Name = w.Name, Id = w.Id })
            ?? new List<PartnerSiteListItemViewModel>();

        AreaConfigurations = new IncrementalLoadingCollection<AreaConfigurationSearchIncrementalSource, AreaConfigurationListItem>(
            searchIncrementalSource,
            _options.Value.PagingOptions.PageSize,
            ex => popupManager.AlertAsync(Shared.Error_Title, Shared.ApplicationException),
            _options.Value.PagingOptions.RemainingItemsThreshold
        );
        // _partnerSites is still null in the constructor, so the assignment inside ?? creates the
        // backing collection that the read-only wrapper observes.
        PartnerSites = new ReadOnlyObservableCollection<PartnerSiteListItemViewModel>(
            _partnerSites ?? (_partnerSites = new ObservableCollection<PartnerSiteListItemViewModel>(partnerSites)));

        // When a site exists, the generated setter runs OnSelectedPartnerSiteChanged, which copies
        // the site's Id onto the source.
        SelectedPartnerSite = _partnerSites.FirstOrDefault()!;
        // Installs the all-promoters default with Id 0, so SelectedPromoter is set before
        // HandleInitializeAsync reads SelectedPromoter.Id.
        SetPromoter(null);

        // Keeps HasNoEvents in step with Total; the handler is removed in Dispose.
        AreaConfigurations.PropertyChanged += Events_PropertyChanged;
    }
    #endregion Constructors

    #region Methods
    /// <summary>
    /// A null promoter falls back to the Id-0 default. Before initialization the subject has no
    /// subscriber and the OnNext is lost, which is why the pipeline seeds itself with
    /// SelectedPromoter.Id.
    /// </summary>
    public void SetPromoter(PromoterSearchResultItemViewModel? promoter) {
        promoter ??= GetDefaultPromoter();

        SelectedPromoter = promoter;

        _searchIncrementalSource.PromoterId = promoter.Id;
        _promoterSubject.OnNext(promoter.Id);
    }
    #endregion Methods

    #region PageViewModel Implementation
    protected override bool CanReInitialize => true;

    protected override Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default) {
        // Runs on every re-initialization, resetting the list and the selection.
        AreaConfigurations.Clear();
        SelectedAreaConfiguration = null;

        // StartWith gives each stream a first value, so CombineLatest emits at once and triggers
        // the first load. The first Where checks the field, not the emitted value: with a minimum
        // of 3, "ab" is dropped while "" and "abc" pass. Throttle waits QueryDelayInMilliseconds
        // of quiet, so fast typing causes one refresh, and the last Where drops emissions that
        // arrive before Initialized is true.
        var observable = _searchTermSubject.StartWith(default(string)!)
            .Where(x => string.IsNullOrEmpty(_searchTerm) || _searchTerm.Length >= _options.Value.SearchTermOptions.MinSearchTermLenght)
            .CombineLatest(_promoterSubject.StartWith(SelectedPromoter.Id), _partnerSiteSubject.StartWith(SelectedPartnerSite?.Id ?? default),
            (searchTerm, promoterId, partnerSiteId) => (SearchTerm: searchTerm, PromoterId: promoterId, PartnerSiteId: partnerSiteId))
            .Throttle(TimeSpan.FromMilliseconds(_options.Value.SearchTermOptions.QueryDelayInMilliseconds))
            .Where(_ => Initialized);

        // Each emission becomes a deferred RefreshAsync. Concat starts the next refresh only after
        // the previous one completes, so refreshes never overlap.
        _fetchObserver = _schedulerProvider.ObserveOnMainThread(observable)
            .Select(_ => Observable.FromAsync(() => {

                return AreaConfigurations.RefreshAsync();
            }))
            .Concat().Subscribe();

        return Task.CompletedTask;
    }

    protected override void HandleDeactive() {
        // Clearing the field lets the next initialization build a fresh pipeline.
        _fetchObserver?.Dispose();
        _fetchObserver = null;

        base.HandleDeactive();
    }

    protected override void Dispose(bool disposing) {
        base.Dispose(disposing);

        if (disposing) {
            // The handler is removed only on managed disposal.
            AreaConfigurations.PropertyChanged -= Events_PropertyChanged;
        }
    }
    #endregion PageViewModel Implementation

    private void Events_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) {
        // HasNoEvents changes only when the collection reports a Total change; a Total of 0 sets
        // it to true.
        if (e.PropertyName == nameof(AreaConfigurations.Total)) {
            HasNoEvents = AreaConfigurations.Total == 0;
        }
    }

    private static PromoterSearchResultItemViewModel GetDefaultPromoter() {
        // The default item has Id 0 and the all-promoters label from resources.
        return new(0, Resources.DownloadItemSelection.EventSearch.ListItem_All_Promoters);
    }

    #region Commands
    [RelayCommand]
    private async Task FinalizeSelection() {
        // The as cast gives null when nothing is selected or the selection is another type, and
        // null is then published.
        await _mediator.Publish(new AreaConfigurationSelectionViewRequested(SelectedAreaConfiguration as AreaConfigurationListItem));
    }

    [RelayCommand]
    private async Task SelectPromoter() {
        await _mediator.Publish(new PromoterSearchViewRequested());
    }
    #endregion Commands

    #region Property changed callbacks
    partial void OnSearchTermChanged(string value) {
        // The source is updated before OnNext, so a refresh triggered by this emission reads the
        // new term.
        _searchIncrementalSource.SearchTerm = value;
        _searchTermSubject.OnNext(value);
    }

    partial void OnSelectedPartnerSiteChanged(PartnerSiteListItemViewModel value) {
        // As with the search term, the Id is stored on the source before the subject fires.
        _searchIncrementalSource.PartnerSiteId = value.Id;
        _partnerSiteSubject.OnNext(value.Id);
    }
    #endregion Property changed callbacks
}
