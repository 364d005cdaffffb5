/*
 * Loads every ticket that belongs with a scanned barcode (its order, its external source or its
 * hold tag), shows them page by page, and lets the user scan the selected ones in or out together.
 * Initialization stores the event and barcode, reads the event's pass-out setting, then calls
 * LoadTickets. LoadTickets chooses one of three lookups, rebuilds the in-memory `_barcodes` list
 * and rewires its selection events, then restarts the infinite scroll, whose fetch delegate pages
 * over that same list. Selection changes flow back into `IsAnyBarcodeSelected` and the validate
 * command's enabled state.
 */
using System.ComponentModel;
using AccessControl.Core.Configuration;
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Context;
using AccessControl.ViewModels.Extensions;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Requests;
using AccessControl.ViewModels.Scan.OrderDetails;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Scan;

public partial class OrderDetailsViewModel : PageViewModel<OrderDetailsViewModelInitArgs>, IDisposable
{

    private readonly IMediator _mediator;
    private readonly IBarcodeService _barcodeService;
    private readonly IEventManagementService _eventManagementService;
    private readonly ILanguageService _languageService;
    private readonly IScanContext _scanContext;
    private readonly IOptions<OrderSearchOptions> _options;
    private readonly ISchedulerProvider _schedulerProvider;

    public OrderDetailsViewModel(IPopupManager popupManager, IMediator mediator, IBarcodeService barcodeService,
        IEventManagementService eventManagementService, ILanguageService languageService, IScanContext scanContext,
        IOptions<OrderSearchOptions> options,
        ISchedulerProvider schedulerProvider, ILogger<OrderDetailsViewModel> logger) : base(popupManager, logger)
    {
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _barcodeService = barcodeService ?? throw new ArgumentNullException(nameof(barcodeService));
        _eventManagementService = eventManagementService ?? throw new ArgumentNullException(nameof(eventManagementService));
        _languageService = languageService ?? throw new ArgumentNullException(nameof(languageService));
        _scanContext = scanContext ?? throw new ArgumentNullException(nameof(scanContext));
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));

        // The builder is kept in a local because the fetch delegate reads its current `PageIndex`
        // each time a page is requested.
        var builder = new InfiniteScrollViewModelBuilder<List<BarcodeViewModel>, BarcodeViewModel, BarcodeViewModel>(_schedulerProvider);

        InfiniteScrollViewModel = builder
            .Fetch(token =>
            {
                // Paging is done in memory over `_barcodes`, so the list must be filled before
                // `DoFetch` runs. With PageSize 20 and PageIndex 2, this skips 40 and takes 20,
                // giving items 41 to 60.
                var pagedItems = _barcodes
                    .Skip(builder.PageIndex * _options.Value.PagingOptions.PageSize)
                    .Take(_options.Value.PagingOptions.PageSize)
                    .ToList();

                return Task.FromResult(pagedItems);
            })
            .Map(sourceItem => sourceItem)
            .IsSuccessDescriptor(fetchedResult => true)
            .SourceItemsDescriptor(fetchedResult => fetchedResult)
            .TotalPagesDescriptor(fetchedResult => (int)Math.Ceiling((double)_barcodes.Count / _options.Value.PagingOptions.PageSize))
            .RemainingItemsThreshold(_options.Value.PagingOptions.RemainingItemsThreshold)
            .OnError(() =>
            {
                // The error path and the exception path show the same generic alert, so the user
                // cannot tell them apart.
                PopupManager.AlertAsync(Resources.Shared.Error_Title, Resources.Shared.ApplicationException);
            })
            .OnException(ex =>
            {
                PopupManager.AlertAsync(Resources.Shared.Error_Title, Resources.Shared.ApplicationException);
            })
            .Build();
    }

    protected override bool CanReInitialize => true;

    [ObservableProperty] 
    private string? _title;

    [ObservableProperty] 
    private string? _showName;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty] 
    private bool _isPassOutArea;

    /// <summary>
    /// This is set only by select-all and deselect-all. Toggling a single ticket does not update
    /// it.
    /// </summary>
    [ObservableProperty]
    private bool _isAllTicketTypesSelected = false;

    [ObservableProperty] 
    private bool _showInfoExpanded;

    [ObservableProperty]
    private bool _showOrder;

    [ObservableProperty]
    private bool _showExternal;

    [ObservableProperty]
    private bool _showHold;

    public long EventId { get; set; }

    public string? Barcode { get; set; }

    public InfiniteScrollViewModel<List<BarcodeViewModel>, BarcodeViewModel, BarcodeViewModel> InfiniteScrollViewModel { get; }

    public ScanConfiguration ScanConfiguration => _scanContext.ScanConfiguration;

    /// <summary>
    /// This is computed, so nothing raises a change for it on its own. `NotifyCanExecuteChanged`
    /// raises it by hand whenever the selection may have changed.
    /// </summary>
    public bool IsAnyBarcodeSelected => _barcodes?.Any(b => b.IsSelected) == true;

    public double BottomRowHeight { get; set; } = 1;

    public OrderViewModel Order { get; set; } = new OrderViewModel();

    public ExternalBarcodeInformationViewModel ExternalBarcodeInformation { get; set; } = new ExternalBarcodeInformationViewModel();

    public HoldInformationViewModel HoldInformation { get; set; } = new HoldInformationViewModel();

    protected override async Task HandleInitializeAsync(OrderDetailsViewModelInitArgs args, CancellationToken cancellationToken = default)
    {
        EventId = args.EventId;
        Barcode = args.Barcode;
        // This only ever sets the flag to true. If the event has pass-out disabled, the flag keeps
        // whatever value it already had.
        if ((await _eventManagementService.GetEventByIdAsync(EventId, cancellationToken)).PassOutEnabled)
        {
            IsPassOutArea = true;
        }
        await LoadTickets(cancellationToken);
    }

    /// <summary>
    /// This single list is the source for both paging and selection. Its items are replaced in
    /// place and the list itself is never reassigned.
    /// </summary>
    private readonly List<BarcodeViewModel> _barcodes = [];

    [RelayCommand]
    private void ExpandShowInfo() => ShowInfoExpanded = true;

    [RelayCommand]
    private void CloseShowInfo() => ShowInfoExpanded = false;

    [RelayCommand]
    private async Task GoToScanHistory(string? barcode)
    {
        // The null-forgiving operator passes the command parameter through without checking it.
        await _mediator.Publish(new Notifications.Scanning.BarcodeScanHistoryRequested(barcode!, EventId));
    }

    /// <summary>
    /// The command's enabled state is checked again only when
    /// `ValidateSelectedTicketsCommand.NotifyCanExecuteChanged` is called.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsAnyBarcodeSelected))]
    private async Task ValidateSelectedTickets(string? type)
    {
        var selectedBarcodes = _barcodes.Where(b => b.IsSelected).ToArray();

        // The summary has one line per narrative, sorted by narrative, with the codes sorted
        // inside each line. For example, A3 and A1 under "Adult" plus B2 under "Child" give "Adult
        // - A1, A3" and "Child - B2".
        var barcodeSummary = string.Join(
            Environment.NewLine,
            selectedBarcodes
                .GroupBy(b => b.Narrative)
                .OrderBy(g => g.Key)
                .Select(g => g.Key + " - " + string.Join(", ", g.Select(b => b.Barcode).Order()))
        );

        // Any value other than "OUT", including null, scans in.
        var scanMode = type == "OUT" ? ScanMode.PassOut : ScanMode.PassIn;

        // Nothing is sent unless the user confirms this dialog.
        var shouldContinue = await PopupManager.DecideAsync(Resources.Scanning.OrderDetails.ValidateSelectedTickets_Title,
            $"{Resources.Scanning.OrderDetails.ValidateSelectedTickets_Text_Mode}: {scanMode.DisplayName()}{Environment.NewLine}" +
            $"{barcodeSummary}{Environment.NewLine}" +
            $"Total - {selectedBarcodes.Length} tickets");

        if (!shouldContinue)
        {
            return;
        }

        // All selected codes go in one request with the current scan configuration and mode.
        var result = await _mediator.Send(new MultipleBarcodeScanRequested(selectedBarcodes.Select(b => b.Barcode), EventId, ScanConfiguration, scanMode));

        if (result.IsFailed)
        {
            // The request's own failure reasons are replaced by one fixed message.
            await HandleErrorResultAsync(FluentResults.Result.Fail(Resources.Scanning.OrderDetails.Scan_Error));
        }

        // The list reloads whether the request succeeded or failed. This refreshes the scan counts
        // and resets the selection to the scanned barcode. No cancellation token is passed here.
        await LoadTickets();
    }

    [RelayCommand]
    private void SelectAllTickets() => SetAllTicketsSelection(true);

    [RelayCommand]
    private void DeselectAllTickets() => SetAllTicketsSelection(false);

    private async Task LoadTickets(CancellationToken cancellationToken = default)
    {
        // `Barcode` is assumed to have been set by initialization.
        var barcodeEntity = await _barcodeService.GetBarcodeAsync(Barcode!, EventId, cancellationToken);

        ShowName = barcodeEntity.Event.Name;

        // All three panels are cleared first, so only the branch taken below turns its panel back
        // on.
        ShowOrder = false;
        ShowExternal = false;
        ShowHold = false;

        IEnumerable<(Data.Model.Barcode Barcode, string Narrative, int NumScans)> tickets;

        // External barcodes are grouped by the imported order's source, name and postcode, and
        // hold-tag barcodes by their hold flag. Every other type falls back to the order id, which
        // is assumed to be present.
        if (barcodeEntity.SeeBarcodeType == Data.Model.BarcodeType.External)
        {
            var externalBarcodes = await _barcodeService.GetBarcodesForExternalSourceAsync(barcodeEntity.ImportedOrder!.Source,
                barcodeEntity.ImportedOrder!.FirstName, barcodeEntity.ImportedOrder!.LastName, barcodeEntity.ImportedOrder!.PostCode, cancellationToken);

            tickets = externalBarcodes.Barcodes;
            ExternalBarcodeInformation.Name = externalBarcodes.Information.Name;
            ExternalBarcodeInformation.TicketType = externalBarcodes.Information.TicketType;
            ExternalBarcodeInformation.PostCode = externalBarcodes.Information.Postcode;
            ExternalBarcodeInformation.Source = externalBarcodes.Information.Source;

            ShowExternal = true;
        }
        else if (barcodeEntity.SeeBarcodeType == Data.Model.BarcodeType.HoldTag)
        {
            var holdBarcodes = await _barcodeService.GetBarcodesForHoldTagAsync(barcodeEntity.HoldFlag!, cancellationToken);
            tickets = holdBarcodes.Barcodes;
            HoldInformation.HoldFlag = holdBarcodes.Information.HoldFlag;

            ShowHold = true;
        }
        else
        {
            var orderBarcodes = await _barcodeService.GetBarcodesForOrderAsync(barcodeEntity.OrderId!.Value, cancellationToken);
            tickets = orderBarcodes.Barcodes;
            Order.Name = orderBarcodes.Information.Name;
            Order.PostCode = orderBarcodes.Information.Postcode;
            Order.OrderRef = orderBarcodes.Information.OrderRef;
            Order.OrderDate = orderBarcodes.Information.OrderDate;
            // The amount is formatted with the event's currency. That currency is null when the
            // event is null.
            Order.OrderAmount = _languageService.FormatCurrency(orderBarcodes.Information.OrderAmount, barcodeEntity.Event?.Currency);

            ShowOrder = true;
        }

        // Handlers are removed before the list is cleared, so replaced items no longer call back
        // into this view model.
        _barcodes.ForEach(f => f.SelectionChanged -= Barcode_SelectionChanged);
        _barcodes.Clear();
        // Each new item starts out selected only if its code matches the scanned barcode. Usually
        // this means just that one ticket is preselected.
        _barcodes.AddRange(
            tickets.Select(x => new BarcodeViewModel
            {
                Narrative = x.Narrative,
                Barcode = x.Barcode.Code,
                IsSelected = x.Barcode.Code == Barcode,
                ScanInfo = string.Format(Resources.Scanning.OrderDetails.Label_NumScans, x.NumScans),
                SeatInfo = x.Barcode.GetSeatInfoText(),
                IsEnabled = x.Barcode.IsEnabled,
                IsValid = x.Barcode.IsValid,
                ScanCount = x.NumScans,
            })
        );
        // Handlers are attached after the items are built, so the initial `IsSelected` values set
        // in the initializer do not fire them.
        _barcodes.ForEach(f => f.SelectionChanged += Barcode_SelectionChanged);

        // The page index is reset so that paging starts again from the first page of the rebuilt
        // list.
        InfiniteScrollViewModel.ResetPageIndex();
        await InfiniteScrollViewModel.DoFetch();
        // The notifications for the command and `IsAnyBarcodeSelected` are raised from the main
        // thread, because this point is reached after several awaits.
        _schedulerProvider.ScheduleOnMainThread(() => NotifyCanExecuteChanged());
    }

    private void SetAllTicketsSelection(bool select)
    {
        foreach (var barcode in _barcodes)
        {
            barcode.IsSelected = select;
        }

        // The explicit raise below fires the notification even when the value did not change, for
        // example when select-all is pressed twice.
        IsAllTicketTypesSelected = select;
        OnPropertyChanged(nameof(IsAllTicketTypesSelected));
    }

    /// <summary>
    /// Every ticket's selection toggle lands here, so the validate button and
    /// `IsAnyBarcodeSelected` follow each individual change.
    /// </summary>
    private void Barcode_SelectionChanged(object? sender, EventArgs e)
    {
        NotifyCanExecuteChanged();
    }

    private void NotifyCanExecuteChanged()
    {
        OnPropertyChanged(nameof(IsAnyBarcodeSelected));
        ValidateSelectedTicketsCommand.NotifyCanExecuteChanged();
    }

    private bool _disposedValue;

    /// <summary>
    /// The `_disposedValue` flag makes repeated Dispose calls do nothing. Unhooking the handlers
    /// stops the tickets from keeping this view model in their event lists.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                foreach (var ticket in _barcodes)
                {
                    ticket.SelectionChanged -= Barcode_SelectionChanged;
                }
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
