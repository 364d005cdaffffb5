/*
 * Lists organisers for the user's partner sites, fetched page by page through an infinite-scroll
 * list, and publishes the user's choice through the mediator. The constructor builds the sorted
 * site list and the scroll list, whose fetch reads the current site, search term and page index
 * each time it runs. On activation, pushes from the subjects run through a throttled, combined
 * stream that starts one fetch at a time, and deactivation ends that subscription. Initialization
 * makes the first fetch. Changing the term or site resets paging first, and choosing an organiser,
 * or all of them, publishes a PromoterSearchViewBackRequested notification.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using AccessControl.Core.Configuration.Selection;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using AccessControl.ViewModels.Infrastructure;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentResults;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using DorvoTia.ApiClient.AccessControl;
using AccessControl.ViewModels.Notifications.DownloadItemSelection;
using AccessControl.Resources;

namespace AccessControl.ViewModels.DownloadItemSelection;

public partial class PromoterSelectionViewModel : PageViewModelWithCancellation<Empty>
{
    /// <summary>
    /// Lists organisers for the chosen partner site and search term, loading one page at a time,
    /// and publishes the chosen organiser.
    /// </summary>
    private readonly IPromoterService _promoterService;
    private readonly IUserProvider _userProvider;
    private readonly ISchedulerProvider _schedulerProvider;
    private readonly IMediator _mediator;
    /// <summary>
    /// Values pushed here only trigger a fetch, because the fetch reads _searchTerm and
    /// _selectedPartnerSite itself.
    /// </summary>
    private readonly Subject<string> _searchTermSubject = new();
    private readonly Subject<int?> _partnerSiteSubject = new();
    private readonly Subject<int> _pageIndexSubject = new();
    private readonly IOptions<PromoterSearchOptions> _options;
    /// <summary>
    /// Holds the subscription from HandleActivate until HandleDeactive disposes it.
    /// </summary>
    private IDisposable? _searchObserver;

    [ObservableProperty]
    private string _searchTerm;

    [ObservableProperty]
    private PromoterSearchResultItemViewModel? _selectedPromoter;

    [ObservableProperty]
    private PartnerSiteListItemViewModel? _selectedPartnerSite;

    public InfiniteScrollViewModel<Result<PromoterSearchReponseDto>, PromoterDto, PromoterSearchResultItemViewModel> InfiniteScrollViewModel { get; }

    private readonly ObservableCollection<PartnerSiteListItemViewModel> _partnerSites;
    public ReadOnlyObservableCollection<PartnerSiteListItemViewModel> PartnerSites { get; }
    /// <summary>
    /// Reads the backing field, so it is true once a promoter is set by any route.
    /// </summary>
    public bool IsPromoterSelected => _selectedPromoter != null;

    public PromoterSelectionViewModel(
        IPromoterService promoterService,
        IUserProvider userProvider,
        IPopupManager popupManager,
        ISchedulerProvider schedulerProvider,
        IMediator mediator,
        IOptions<PromoterSearchOptions> options,
        ILogger<PromoterSelectionViewModel> logger) : base(popupManager, logger)
    {
        _promoterService = promoterService ?? throw new ArgumentNullException(nameof(promoterService));
        _userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
        _schedulerProvider = schedulerProvider;
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _options = options ?? throw new ArgumentNullException(nameof(options));

        // A user with no partner sites gets an empty list. The sites are sorted by name.
        var availablePartnerSites = _userProvider.LoggedInUser.PartnerSites?
            .Select(w => new PartnerSiteListItemViewModel { Name = w.Name, Id = w.Id })
            .OrderBy(x => x.Name)
            .ToList()
            ?? new List<PartnerSiteListItemViewModel>();

        // _partnerSites holds the list that can change, and PartnerSites exposes it read-only.
        PartnerSites = new ReadOnlyObservableCollection<PartnerSiteListItemViewModel>(
            _partnerSites ??= new ObservableCollection<PartnerSiteListItemViewModel>(availablePartnerSites));

        // This sets the backing field, so OnSelectedPartnerSiteChanged does not run during
        // construction. If no site matches the default, the selection stays null.
        _selectedPartnerSite = PartnerSites.FirstOrDefault(
            x => x.Id == userProvider.LoggedInUser.DefaultPartnersiteId);

        var builder = new InfiniteScrollViewModelBuilder<Result<PromoterSearchReponseDto>, PromoterDto, PromoterSearchResultItemViewModel>(_schedulerProvider);

        // With no site selected the fetch sends 0 as the site id. Both a failed result and a
        // thrown exception show the same generic alert.
        InfiniteScrollViewModel = builder
            .WithTokenFactory(() => ActiveCancellationToken.Value)
            .Fetch(token => _promoterService
                .SearchPromotersAsync(_selectedPartnerSite?.Id ?? 0, _searchTerm, builder.PageIndex, _options.Value.PagingOptions.PageSize, token))
            .Map(sourceItem => new PromoterSearchResultItemViewModel(sourceItem.Code.GetValueOrDefault(), sourceItem.Name))
            .IsSuccessDescriptor(fetchedResult => fetchedResult.IsSuccess)
            .SourceItemsDescriptor(fetchedResult => fetchedResult.Value.Items)
            .TotalPagesDescriptor(fetchedResult => fetchedResult.Value.TotalCount!.Value)
            .RemainingItemsThreshold(_options.Value.PagingOptions.RemainingItemsThreshold)
            .OnError(async () => await PopupManager.AlertAsync(Shared.Error_Title, Shared.ApplicationException))
            .OnException(async ex => await PopupManager.AlertAsync(Shared.Error_Title, Shared.ApplicationException))
            .Build();
    }

    /// <summary>
    /// After the start values, a term passes the filter only when it is empty or long enough. For
    /// example, with a minimum of 3, "ab" is dropped, while "abc" and a cleared box pass. The
    /// filter checks the _searchTerm field, not the pushed value.
    /// </summary>
    protected override void HandleActivate()
    {
        base.HandleActivate();

        // StartWith lets the stream emit before any typing.
        var stream = _searchTermSubject
            .StartWith(string.Empty)
            .Where(_ => string.IsNullOrEmpty(_searchTerm) || _searchTerm.Length >= _options.Value.SearchTermOptions.MinSearchTermLenght)
            .Throttle(TimeSpan.FromMilliseconds(_options.Value.SearchTermOptions.QueryDelayInMilliseconds))
            .CombineLatest(_partnerSiteSubject.StartWith(SelectedPartnerSite?.Id ?? 0),
                   _pageIndexSubject.StartWith(0))
            .Where(_ => Initialized);

        // FromAsync starts a fetch only when Concat subscribes to it, so a new trigger waits until
        // the running fetch ends, and fetches run in the order they were triggered.
        _searchObserver = _schedulerProvider.ObserveOnMainThread(stream)
            .Select(_ => Observable.FromAsync(token => InfiniteScrollViewModel.DoFetch(token)))
            .Concat()
            .Subscribe();
    }

    protected override void HandleDeactive()
    {
        // Ending this subscription stops term and site changes from triggering fetches until the
        // next activation.
        base.HandleDeactive();
        // Each activation subscribes again, so this disposal prevents duplicate fetches.
        _searchObserver?.Dispose();
        _searchObserver = null;
    }

    /// <summary>
    /// Loads the first page. Until Initialized is true, the filter on the stream blocks its
    /// fetches, which prevents a second load while this one runs.
    /// </summary>
    protected override Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default)
        => InfiniteScrollViewModel.DoFetch(cancellationToken);

    [RelayCommand]
    private async Task SelectAll()
    {
        // Setting the field skips OnSelectedPromoterChanged, so null, meaning all organisers, is
        // published once.
        _selectedPromoter = null;
        // Null is sent as the organiser, which the existing comment above says means all
        // organisers.
        await _mediator.Publish<PromoterSearchViewBackRequested>(
            new PromoterSearchViewBackRequested(_selectedPromoter));
    }

    partial void OnSearchTermChanged(string value)
    {
        // The page index resets before the push, so the new search starts from the first page.
        InfiniteScrollViewModel.ResetPageIndex();
        _searchTermSubject.OnNext(value);
    }

    /// <summary>
    /// Runs on each change made through SelectedPromoter, and setting it to null also publishes.
    /// </summary>
    partial void OnSelectedPromoterChanged(PromoterSearchResultItemViewModel? value)
        => _mediator.Publish<PromoterSearchViewBackRequested>(
            new PromoterSearchViewBackRequested(value));

    partial void OnSelectedPartnerSiteChanged(PartnerSiteListItemViewModel value)
    {
        // The page index resets before the push, so the new site starts from the first page.
        InfiniteScrollViewModel.ResetPageIndex();
        // The site id only triggers the stream, since the fetch reads the selected site directly.
        _partnerSiteSubject.OnNext(value.Id);
    }
}
