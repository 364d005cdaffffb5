using AccessControl.Core.Configuration;
using AccessControl.Core.Models;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Resources;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Context;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Notifications.Scanning;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace AccessControl.ViewModels.Scan;

/// <summary>
/// Searches the barcodes of the events (or the area and entrance) being scanned for, by code,
/// customer, postcode, order or source, and opens the order details of a result.
/// </summary>
public sealed partial class OrderSearchViewModel : PageViewModelWithCancellation<string>
{
    private readonly IBarcodeService _barcodeService;
    private readonly IScanContext _scanContext;
    private readonly IMediator _mediator;
    private readonly IOptions<OrderSearchOptions> _options;

    public InfiniteScrollViewModel<(int TotalPages, int TotalCount, ICollection<SearchedBarcode> Barcodes), SearchedBarcode, SearchedBarcode> InfiniteScrollViewModel { get; }

    public ScanPageSettingsViewModel ScanSettings { get; }

    [ObservableProperty]
    private string? _barcode;

    [ObservableProperty]
    private string? _searchTerm;

    [ObservableProperty]
    private bool _showResults;

    [ObservableProperty]
    private bool _noResults;

    public OrderSearchViewModel(IPopupManager popupManager,
        IBarcodeService barcodeService,
        IScanContext scanContext,
        ScanPageSettingsViewModel scanSettings,
        IMediator mediator,
        IOptions<OrderSearchOptions> options,
        ISchedulerProvider schedulerProvider,
        ILogger<OrderSearchViewModel> logger)
        : base(popupManager, logger)
    {
        _barcodeService = barcodeService ?? throw new ArgumentNullException(nameof(barcodeService));
        _scanContext = scanContext ?? throw new ArgumentNullException(nameof(scanContext));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _options = options ?? throw new ArgumentNullException(nameof(options));
        ScanSettings = scanSettings ?? throw new ArgumentNullException(nameof(scanSettings));

        var builder = new InfiniteScrollViewModelBuilder<(int TotalPages, int TotalCount, ICollection<SearchedBarcode> Barcodes), SearchedBarcode, SearchedBarcode>(schedulerProvider);
        // With no active cancellation token, fetches run with CancellationToken.None and cannot be
        // cancelled.
        InfiniteScrollViewModel = builder.WithTokenFactory(() => ActiveCancellationToken ?? CancellationToken.None)
            .Fetch(token => SearchAsync(builder.PageIndex, token))
            .Map(item => item)
            .SourceItemsDescriptor(result => result.Barcodes)
            .TotalPagesDescriptor(result => result.TotalPages)
            .RemainingItemsThreshold(_options.Value.PagingOptions.RemainingItemsThreshold)
            .OnException(_ => AlertAsync(Shared.Error_Title, Shared.ApplicationException))
            .Build();
    }

    /// <summary>
    /// OnSearchTermChanged reloads only once Initialized is set. This method therefore starts its
    /// own reload for the first term.
    /// </summary>
    protected override Task HandleInitializeAsync(string barcode, CancellationToken cancellationToken = default)
    {
        Barcode = barcode;
        SearchTerm = barcode;
        return ReloadAsync(cancellationToken);
    }

    partial void OnSearchTermChanged(string? value)
    {
        if (Initialized)
        {
            // The reload runs without being awaited and restarts from the first page on each
            // change of term. Fetches already running are not cancelled here.
            _ = ReloadAsync(ActiveCancellationToken ?? CancellationToken.None);
        }
    }

    [RelayCommand]
    private void OpenSettings()
    {
        ScanSettings.IsOpen = true;
    }

    [RelayCommand]
    private Task GoToOrderDetails(SearchedBarcode barcode)
        => _mediator.Publish(new OrderDetailsRequested(barcode.EventId, barcode.Barcode));

    private Task ReloadAsync(CancellationToken cancellationToken)
    {
        InfiniteScrollViewModel.ResetPageIndex();
        return InfiniteScrollViewModel.DoFetch(cancellationToken);
    }

    /// <summary>
    /// An empty search term clears the results without a query.
    /// </summary>
    private async Task<(int TotalPages, int TotalCount, ICollection<SearchedBarcode> Barcodes)> SearchAsync(int pageIndex, CancellationToken cancellationToken)
    {
        // The term is read once, so the query and both flags below use the same value even if it
        // changes during the await.
        var searchTerm = SearchTerm;
        (int TotalPages, int TotalCount, ICollection<SearchedBarcode> Barcodes) result = (0, 0, new List<SearchedBarcode>());

        if (!string.IsNullOrWhiteSpace(searchTerm))
        {
            var configuration = _scanContext.ScanConfiguration;
            configuration.TryConvert(out EventScanConfiguration? eventScanConfiguration);
            configuration.TryConvert(out AreaScanConfiguration? areaScanConfiguration);
            // Events come from the event configuration's Events first, then its DownloadedEvents,
            // then the area configuration's Events, otherwise an empty list. The cast gives the ??
            // chain one common type.
            var events = (IReadOnlyCollection<Data.Model.Event>?)eventScanConfiguration?.Events ?? eventScanConfiguration?.DownloadedEvents ?? areaScanConfiguration?.Events ?? [];

            // For an event configuration, the area and entrance ids are null.
            result = await _barcodeService.SearchBarcodesAsync(events.Select(e => e.Id).ToArray(), areaScanConfiguration?.AreaId, areaScanConfiguration?.EntranceId,
                searchTerm, pageIndex, _options.Value.PagingOptions.PageSize, cancellationToken);
        }

        // A blank term such as "  " sends no query and leaves both flags false, so neither the
        // results nor the empty message show.
        ShowResults = result.TotalCount > 0;
        NoResults = !string.IsNullOrWhiteSpace(searchTerm) && result.TotalCount == 0;
        return result;
    }
}
