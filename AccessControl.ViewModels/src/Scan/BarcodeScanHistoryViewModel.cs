/*
 * Shows the scan history of one barcode within an event and, when the barcode is known, its
 * scan-limit settings. Initialization takes the event id and barcode from the args. Setting
 * Barcode pushes it into the incremental source, so the paged list loads history for that barcode.
 * It then checks whether the barcode exists: if not, the settings panel is hidden and
 * initialization stops; otherwise the scan limits are calculated for the current GMT time and
 * formatted for display. On later activations the list is refreshed.
 */
using AccessControl.Core.Configuration.Scanning;
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Collections;
using AccessControl.ViewModels.Collections.Sources;
using AccessControl.ViewModels.Extensions;
using AccessControl.ViewModels.Infrastructure;

using CommunityToolkit.Mvvm.ComponentModel;

using MediatR;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using DorvoTia.BaseExtensions;
using System;

namespace AccessControl.ViewModels.Scan;

#pragma warning disable CS0618 // Type or member is obsolete

public sealed partial class BarcodeScanHistoryViewModel : PageViewModelWithCancellation<BarcodeScanHistoryInitArgs>
{
    private readonly ILocalScanService _localScanService;
    private readonly ScanHistoryIncrementalSource _scanHistoryIncrementalSource;
    private readonly IEventManagementService _eventManagementService;
    private readonly IBarcodeService _barcodeService;
    private readonly IMediator _mediator;
    private readonly IOptions<ScanHistoryOptions> _options;

    /// <summary>
    /// Plain backing field with no change notification; it is set from the init args before the
    /// scan limits are calculated.
    /// </summary>
    private long _eventId;
    public long EventId { get => _eventId; set => _eventId = value; }

    [ObservableProperty]
    private string _barcode;

    [ObservableProperty]
    private int _baseMaxScans;

    [ObservableProperty]
    private string _resetOptionDisplay;

    [ObservableProperty]
    private string _statusDisplay;

    [ObservableProperty]
    private bool _showBarcodeSettings;

    /// <summary>
    /// Pages through the history source, loading more items as the user nears the end of what is
    /// already loaded.
    /// </summary>
    public IncrementalLoadingCollection<ScanHistoryIncrementalSource, BarcodeScanHistoryItemViewModel> BarcodeScanHistoryItems { get; }

    public BarcodeScanHistoryViewModel(IPopupManager popupManager, ILocalScanService localScanService, ScanHistoryIncrementalSource scanHistoryIncrementalSource, IEventManagementService eventManagementService, IBarcodeService barcodeService, IMediator mediator, IOptions<ScanHistoryOptions> options, ILogger<BarcodeScanHistoryViewModel> logger) : base(popupManager, logger)
    {
        // Every dependency is required; a null one fails construction immediately rather than at
        // first use.
        _localScanService = localScanService ?? throw new ArgumentNullException(nameof(localScanService));
        _scanHistoryIncrementalSource = scanHistoryIncrementalSource ?? throw new ArgumentNullException(nameof(scanHistoryIncrementalSource));
        _eventManagementService = eventManagementService ?? throw new ArgumentNullException(nameof(eventManagementService));
        _barcodeService = barcodeService ?? throw new ArgumentNullException(nameof(barcodeService));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _options = options ?? throw new ArgumentNullException(nameof(options));

        // Page size and remaining-items threshold both come from the configured paging options.
        // Any load failure shows the same generic error alert, whatever the exception is.
        BarcodeScanHistoryItems = new(_scanHistoryIncrementalSource, _options.Value.PagingOptions.PageSize,
            ex => PopupManager.AlertAsync(Resources.Shared.Error_Title, Resources.Shared.ApplicationException),
            _options.Value.PagingOptions.RemainingItemsThreshold);
    }

    protected override async void HandleActivate()
    {
        base.HandleActivate();

        // Shared prevents this page from refreshing it's data, refresh when initialized for updated results
        if (Initialized)
        {
            await BarcodeScanHistoryItems.RefreshAsync();
        }
    }

    protected override async Task HandleInitializeAsync(BarcodeScanHistoryInitArgs args, CancellationToken cancellationToken = default)
    {
        EventId = args.EventId;
        // Assigning Barcode runs OnBarcodeChanged, so the incremental source already has the
        // barcode before any refresh asks it for items.
        Barcode = args.Barcode;

        var barcodeExists = await _barcodeService.DoesBarcodeExistAsync(Barcode, cancellationToken);

        // This will prevent the Settings panel being displayed in the ScanHistoryPage when the user clicked a non-existent barcode
        // e.g. P,0001,0,0.00
        // User is allowed to press it so they can see the full history of how many scans attempts where tried for that order
        // even if no order (barcode) details where sent down
        if (!barcodeExists)
        {
            ShowBarcodeSettings = false;

            return;
        }

        (BaseMaxScans, var currentScans, var maxScans, var resetOption) = await _localScanService.CalculateMaxScansAsync(Barcode,
                                                                                                                        EventId,
                                                                                                                        null,
                                                                                                                        DateTime.Now.ConvertToGMT(),
                                                                                                                        cancellationToken);

        // BaseMaxScans is assigned directly by the tuple deconstruction above; the other three
        // values are used only for the display text set here.
        ResetOptionDisplay = resetOption.GetDisplayText();
        // For example, currentScans 3 and maxScans 5 give "3 <status-of text> 5".
        StatusDisplay = $"{currentScans} {Resources.Scanning.ScanningHub.BarcodeSettings_StatusOf} {maxScans}";
        ShowBarcodeSettings = true;
    }

    /// <summary>
    /// Keeps the incremental source's filter in step with the page's barcode; the toolkit calls
    /// this only when the value actually changes.
    /// </summary>
    partial void OnBarcodeChanged(string value) => _scanHistoryIncrementalSource.Barcode = value;
}
