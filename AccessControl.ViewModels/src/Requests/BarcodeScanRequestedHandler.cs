/*
 * Handles a barcode scan request by checking the configuration, adjusting the barcode with
 * ApplyMaxBarcodeCharactersOption, looking up matching barcodes and filtering them to the
 * request's events. It then picks a path by scan mode and match count, and every path publishes a
 * notification through the mediator. Invalid requests and passive scans publish a ScanPerformed.
 * View-order mode and multiple matches publish a CustomerOrderSearchRequested and return null.
 * Only the remaining path calls ScanBarcodeAsync, turns its result into a ScanPerformed and
 * returns the result's value.
 */
using AccessControl.Core.Extensions;
using AccessControl.Core.Services;
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Auth;
using AccessControl.ViewModels.Extensions;
using AccessControl.ViewModels.Notifications.Scanning;
using AccessControl.ViewModels.Scan;
using FluentResults;
using MediatR;
using DorvoTia.Scanning.Models;
using static AccessControl.Resources.Scanning.OrderDetails;
using static AccessControl.Resources.Scanning.ScanContext;
using static AccessControl.Resources.Scanning.ScanningHub;

namespace AccessControl.ViewModels.Requests;

public class BarcodeScanRequestedHandler : BarcodeScanRequestHandlerBase, IRequestHandler<BarcodeScanRequested, ScanResult>
{
    private readonly IEventManagementService _eventManagementService;
    private readonly IBarcodeService _barcodeService;
    private readonly IMediator _mediator;

    public BarcodeScanRequestedHandler(ILocalScanService localScanService, IUserConfigurationService userConfigurationService, IDeviceService deviceService, IEventManagementService eventManagementService, IAuthContext authContext, IBarcodeService barcodeService, IMediator mediator)
        : base(barcodeService, localScanService, userConfigurationService, deviceService, authContext)
    {
        _eventManagementService = eventManagementService ?? throw new ArgumentNullException(nameof(eventManagementService));
        // The same barcode service also goes to the base constructor; this copy serves the lookup
        // in Handle.
        _barcodeService = barcodeService ?? throw new ArgumentNullException(nameof(barcodeService));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
    }

    /// <summary>
    /// Returns null for passive, view-order and multi-match scans, so callers must treat null as
    /// "nothing scanned".
    /// </summary>
    public async Task<ScanResult?> Handle(BarcodeScanRequested request, CancellationToken cancellationToken)
    {
        // An invalid configuration stops before any lookup, and the failure notification carries
        // the raw request barcode rather than an adjusted one.
        if (!request.IsValid)
        {
            var invalidResult = new ScanResult(ScanResultType.InvalidAreaScanConfiguration);

            var barcode = request.Barcode;
            var eventDisplay = Label_NoEventDisplay;
            var areaName = request.AreaName;
            var entrance = request.EntranceName;
            var scanResult = ScansResult.Failed;
            var message = Scan_Failure_Title;
            var reasonCode = invalidResult.ResultType.TryGetDisplayString();

            await _mediator.Publish(new ScanPerformed(barcode, eventDisplay, areaName, entrance, scanResult, message, statusDisplay: reasonCode, ticketInfo: null, seatInfo: null, customerName: null, message: null), cancellationToken);

            return invalidResult;
        }

        // The lookup and every later notification use this adjusted barcode, not request.Barcode.
        var effectiveBarcode = await ApplyMaxBarcodeCharactersOption(request.Barcode);

        var barcodes = await _barcodeService.GetBarcodesAsync(effectiveBarcode, cancellationToken);

        // Null Events means no filtering. An empty Events array removes every match, which leaves
        // b null and later falls through to the event service's first event.
        if (request.Events != null)
        {
            var eventIds = request.Events.Select(e => e.Id).ToArray();

            barcodes = barcodes.Where(x => eventIds.Contains(x.EventId));
        }

        // Null when no match remains; with several matches this is just the first and is used only
        // for the passive check.
        var b = barcodes.FirstOrDefault();

        // Passive scans are only announced and return null, without ScanBarcodeAsync. Details
        // appear only for a single match. Several matches still report Success, but with no event
        // name.
        if (request.ScanMode == ScanMode.Passive)
        {
            string? ticketInfo = null;
            string? seatInfo = null;
            string? customerInfo = null;
            string? eventName = null;
            if (barcodes.Count() == 1)
            {
                // Exactly one match here, so b is not null.
                ticketInfo = b.GetTicketInfoText();
                customerInfo = b.GetCustomerInfoText();
                seatInfo = b.GetSeatInfoText();
                eventName = b.Event.Name;
            }
            await _mediator.Publish(new ScanPerformed(effectiveBarcode, eventName ?? Label_NoEventDisplay, request.AreaName, request.EntranceName, b is null ? ScansResult.Failed : ScansResult.Success, b is null ? Scan_InvalidBarcode : Scan_ValidBarcode, statusDisplay: null, ticketInfo: ticketInfo, seatInfo: seatInfo, customerName: customerInfo, message: null, isPassive: true), cancellationToken);

            return null;
        }
        // View-order mode goes to order search whatever the number of matches.
        if (request.ScanMode == ScanMode.ViewOrder)
        {
            await _mediator.Publish(new CustomerOrderSearchRequested(effectiveBarcode), cancellationToken);
            return null;
        }

        // A barcode matching more than one event is ambiguous. For example, two matches send the
        // scan to order search instead of scanning either.
        if (barcodes.Count() > 1)
        {
            await _mediator.Publish(new CustomerOrderSearchRequested(effectiveBarcode), cancellationToken);
            return null;
        }

        // Event choice falls back in order: the match's event, then the request's first event,
        // then the first event from the event service. It can still be null, which passes a null
        // event id to ScanBarcodeAsync.
        var selectedEvent = b?.Event;
        if (selectedEvent is null)
            selectedEvent = request.Events?.FirstOrDefault() ?? (await _eventManagementService.GetEventsAsync(cancellationToken)).FirstOrDefault();

        var result = await ScanBarcodeAsync(effectiveBarcode, selectedEvent?.Id, request.AreaId, request.EntranceId, request.ScanMode, cancellationToken);
        var publishModel = await ScanResultToScanPerformedAsync(result, effectiveBarcode, selectedEvent, request.AreaName, request.EntranceName, request.ScanMode, cancellationToken);
        await _mediator.Publish(publishModel, cancellationToken);

        // FluentResults' ValueOrDefault yields null when the scan result is failed.
        return result.ValueOrDefault;
    }
}
