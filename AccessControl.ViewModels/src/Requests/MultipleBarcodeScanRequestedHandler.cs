/*
 * Scans a batch of barcodes one after another and publishes a single ScanPerformed notification
 * for the whole batch. Each code is trimmed to the user's limit and recorded through the base
 * class. If any scan fails, the handler returns a failure and publishes nothing. Otherwise a batch
 * with a single distinct code gets the detailed notification from the base class. Larger batches
 * get a summary titled success, failure or partial success, with counts.
 */
using AccessControl.Core.Extensions;
using AccessControl.Core.Services;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Resources.Scanning;
using AccessControl.ViewModels.Auth;
using AccessControl.ViewModels.Extensions;
using AccessControl.ViewModels.Notifications.Scanning;
using AccessControl.ViewModels.Scan;
using FluentResults;
using MediatR;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Requests;

public class MultipleBarcodeScanRequestedHandler : BarcodeScanRequestHandlerBase, IRequestHandler<MultipleBarcodeScanRequested, Result>
{
    private readonly IEventManagementService _eventManagementService;
    private readonly IMediator _mediator;

    public MultipleBarcodeScanRequestedHandler(
        ILocalScanService localScanService,
        IUserConfigurationService userConfigurationService,
        IDeviceService deviceService,
        IEventManagementService eventManagementService,
        IAuthContext authContext,
        IBarcodeService barcodeService,
        IMediator mediator) : base(barcodeService, localScanService, userConfigurationService, deviceService, authContext)
    {
        _eventManagementService = eventManagementService ?? throw new ArgumentNullException(nameof(eventManagementService));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
    }

    public async Task<Result> Handle(MultipleBarcodeScanRequested request,
        CancellationToken cancellationToken)
    {
        // An invalid request fails with the display text of InvalidAreaScanConfiguration, and
        // nothing is scanned.
        if (!request.IsValid) return Result.Fail(ScanResultType.InvalidAreaScanConfiguration.TryGetDisplayString());

        // Results are keyed by the untrimmed code, so the notification shows the barcode as it was
        // entered.
        var results = new Dictionary<string, ScanResult>();
        var noError = true;
        var allSuccess = true;
        // IsValid has already required an event id, so the event is always looked up here.
        var show = request.EventId.HasValue ? await _eventManagementService.GetEventByIdAsync(request.EventId.Value, cancellationToken) : null;

        foreach (var code in request.Barcodes)
        {
            // Scans run one at a time in input order, and each is recorded before the next begins.
            var formattedBarcode = await ApplyMaxBarcodeCharactersOption(code);
            var result = await ScanBarcodeAsync(formattedBarcode, request.EventId, request.AreaId, request.EntranceId, request.ScanMode, cancellationToken);
            // A code that appears twice in a batch keeps the result of its last occurrence.
            results[code] = result.ValueOrDefault;
            // noError fails only on a failed Result. allSuccess also needs each result type to be
            // a success, and it counts every occurrence, duplicates included.
            noError &= result.IsSuccess;
            allSuccess &= result.IsSuccess && result.Value.ResultType.IsSuccess;
        }

        // A failure here does not undo the scans already recorded earlier in the batch.
        if (!noError)
            return Result.Fail($"An error occurred during the scan progress");

        var scanModeText = request.ScanMode.DisplayName().ToUpper();
        ScanPerformed notification;
        // Counting is by distinct codes. A batch holding one code twice takes the detailed path,
        // while an empty batch takes the summary path and reports success for 0 codes.
        if (results.Keys.Count == 1)
        {
            // The stored ScanResult becomes a successful Result through FluentResults' implicit
            // conversion, which is fine because noError confirmed every scan succeeded.
            var (key, value) = results.Single();
            notification = await ScanResultToScanPerformedAsync(value, key, show, request.AreaName, request.EntranceName, request.ScanMode, cancellationToken);
        }
        else
        {
            // This counts the distinct codes whose result type is a success. For example, 5 codes
            // with 3 successes give a partial-success message with 3 and 2.
            var alreadyScannedCount = results.Values.Count(r => r?.ResultType.IsSuccess ?? false);
            var everythingFailed = alreadyScannedCount == 0;

            if (allSuccess)
                notification = new ScanPerformed(null, show?.Name ?? ScanContext.Label_NoEventDisplay, request.AreaName, request.EntranceName,
                    ScansResult.Success,
                    OrderDetails.Scan_Success_Title,
                    string.Format(OrderDetails.Scan_Success_Message, results.Keys.Count), null, null, null, null, scanModeText);
            else if (everythingFailed)
                notification = new ScanPerformed(null, show?.Name ?? ScanContext.Label_NoEventDisplay, request.AreaName, request.EntranceName,
                    ScansResult.Failed,
                    OrderDetails.Scan_Failure_Title,
                    string.Format(OrderDetails.Scan_Failure_Message, results.Keys.Count), null, null, null, null, scanModeText);
            else
                notification = new ScanPerformed(null, show?.Name ?? ScanContext.Label_NoEventDisplay, request.AreaName, request.EntranceName,
                    ScansResult.PartialSuccess,
                    OrderDetails.Scan_PartialSuccess_Title,
                    string.Format(OrderDetails.Scan_PartialSuccess_Message, alreadyScannedCount, results.Count - alreadyScannedCount), null, null, null, null, scanModeText);
        }

        // The notification is published before Ok is returned. Any exception from a notification
        // handler propagates out of this handler.
        await _mediator.Publish(notification, cancellationToken);

        return Result.Ok();
    }
}
