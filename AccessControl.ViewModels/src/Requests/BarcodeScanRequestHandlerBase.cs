/*
 * Records barcode scans for request handlers and turns each outcome into a ScanPerformed
 * notification for display. A derived handler usually trims a barcode with
 * ApplyMaxBarcodeCharactersOption, records it with ScanBarcodeAsync, then passes the returned
 * result to ScanResultToScanPerformedAsync. That last step looks the barcode up again to find
 * customer, ticket and seat details. It then adds pass-out and already-scanned wording from the
 * ScanningHub resources. The only state is the injected services, so one instance can serve many
 * calls.
 */
using AccessControl.Core.Extensions;
using AccessControl.Core.Services;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.Resources.Scanning;
using AccessControl.ViewModels.Auth;
using AccessControl.ViewModels.Extensions;
using AccessControl.ViewModels.Notifications.Scanning;
using AccessControl.ViewModels.Scan;
using FluentResults;
using DorvoTia.BaseExtensions;
using DorvoTia.Scanning.Extensions;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Requests;

public abstract class BarcodeScanRequestHandlerBase
{
    private readonly IBarcodeService _barcodeService;
    private readonly ILocalScanService _localScanService;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly IDeviceService _deviceService;
    private readonly IAuthContext _authContext;

    public BarcodeScanRequestHandlerBase(IBarcodeService barcodeService,
        ILocalScanService localScanService,
        IUserConfigurationService userConfigurationService,
        IDeviceService deviceService,
        IAuthContext authContext)
    {
        _barcodeService = barcodeService ?? throw new ArgumentNullException(nameof(barcodeService));
        _localScanService = localScanService ?? throw new ArgumentNullException(nameof(localScanService));
        _userConfigurationService = userConfigurationService ?? throw new ArgumentNullException(nameof(userConfigurationService));
        _deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
        _authContext = authContext;
    }

    protected async Task<Result<ScanResult>> ScanBarcodeAsync(string barcode,
        long? showCode,
        long? areaId,
        long? entranceId,
        ScanMode scanMode,
        CancellationToken cancellationToken = default)
    {
        // Any mode other than PassIn or PassOut throws before anything is recorded.
        if (scanMode != ScanMode.PassIn && scanMode != ScanMode.PassOut) throw new InvalidOperationException("Only PassIn or PassOut scan mode is supported");

        // The flag passed is true for PassIn and false for PassOut. The timestamp is the local
        // time now, converted with ConvertToGMT.
        var scanResult = await _localScanService.AddScanAsync(barcode,
            showCode,
            areaId,
            entranceId,
            DateTime.Now.ConvertToGMT(),
            scanMode == ScanMode.PassIn,
            cancellationToken);

        return scanResult;
    }

    protected async Task<ScanPerformed> ScanResultToScanPerformedAsync(
          Result<ScanResult> result,
          string barcode,
          Event show,
          string areaName,
          string entranceName,
          ScanMode scanMode,
          CancellationToken cancellationToken = default)
    {
        var possibleBarcodeMatches = await _barcodeService.GetBarcodesAsync(barcode, cancellationToken);

        // The matches are narrowed to the event only when one with a positive id is given.
        // Otherwise barcode matches from every event are kept.
        if (show?.Id > 0) possibleBarcodeMatches = possibleBarcodeMatches.Where(x => x.EventId == show?.Id);

        string customerInfoText = null;
        string ticketInfoText = null;
        string seatInfoText = null;
        var ticketReentryEnabled = false;

        // Customer, ticket and seat details come only from a single unambiguous match. With zero
        // or several matches they stay null and re-entry stays false.
        if (possibleBarcodeMatches.Count() == 1)
        {
            var barcodeMatch = possibleBarcodeMatches.First();
            customerInfoText = barcodeMatch.GetCustomerInfoText();
            ticketInfoText = barcodeMatch.GetTicketInfoText();
            seatInfoText = barcodeMatch.GetSeatInfoText();
            ticketReentryEnabled = barcodeMatch.TicketType?.ReentryEnabled ?? false;
        }

        // This is the default text from the result type. It is null when the scan failed or has no
        // type, and the branches below may replace it.
        string resultText = result.ValueOrDefault?.ResultType?.TryGetDisplayString();

        var scanModeText = scanMode.DisplayName().ToUpper();
        string scanResultExtraInfo = null;

        if (result.IsSuccess)
        {
            // For a successful pass-out, the re-entry message needs both the event's
            // PassOutEnabled and the ticket type's ReentryEnabled. For example, an event that
            // allows pass-out with a ticket type that has re-entry disabled gives CannotReEnter.
            // Without an event, no extra info is set.
            if (result.Value.ResultType == ScanResultType.Success && scanMode == ScanMode.PassOut)
            {
                resultText = ScanningHub.Label_Success_Event_PassOut;

                if (show != null)
                {
                    if (show.PassOutEnabled && ticketReentryEnabled)
                        scanResultExtraInfo = ScanningHub.Label_PassOutMessage_CanReEnter;
                    else
                        scanResultExtraInfo = ScanningHub.Label_PassOutMessage_CannotReEnter;
                }
            }

            if (result.Value.ResultType == ScanResultType.CannotPassout)
            {
                scanResultExtraInfo = ScanningHub.Label_PassOut_NotAllowed;
            }
        }

        // For scan-limit results that carry both a last-scan date and a device, this overwrites
        // any extra info set above. In PassOut mode it also changes the text to "not in venue".
        if (result.IsSuccess && result.Value.ResultType.IsScanLimitResult())
        {
            if (result.Value.LastScannedOnDate != null && result.Value.LastScannedOnDeviceId != null)
            {
                resultText = scanMode == ScanMode.PassOut ? ScanningHub.Label_BarcodeNot_InVenue : resultText;

                var currentDevice = await _deviceService.GetCurrentDevice(cancellationToken);
                // The wording depends on whether the last scan came from this device or from a
                // different one.
                var deviceInformation = currentDevice.Id == result.Value.LastScannedOnDeviceId ?
                    ScanningHub.Label_AlreadyScanned_Message_ThisDevice
                    : ScanningHub.Label_AlreadyScanned_Message_AnotherDevice;

                scanResultExtraInfo = string.Format(ScanningHub.Label_AlreadyScanned_Message,
                    result.Value.LastScannedOnDate,
                    deviceInformation);
            }
        }

        // A failed result carries only the barcode, the names and the matched details. The result
        // and status texts stay null and the outcome is reported as UnknownError.
        if (!result.IsSuccess)
        {
            return new ScanPerformed(
                barcode: barcode,
                eventName: show?.Name ?? ScanContext.Label_NoEventDisplay,
                areaName: areaName,
                entranceName: entranceName,
                scansResult: ScansResult.UnknownError,
                scansResultDisplay: null,
                statusDisplay: null,
                customerName: customerInfoText,
                ticketInfo: ticketInfoText,
                seatInfo: seatInfoText,
                message: null
            );
        }

        // Success or Failed follows the result type's IsSuccess. The status text comes from the
        // barcode's scan state, and the upper-cased mode name is passed last.
        return new ScanPerformed(
            barcode,
            show?.Name ?? ScanContext.Label_NoEventDisplay,
            areaName,
            entranceName,
            result.Value.ResultType.IsSuccess ? ScansResult.Success : ScansResult.Failed,
            resultText,
            result.Value.BarcodeScanState?.GetStatusText(),
            ticketInfoText,
            seatInfoText,
            customerInfoText,
            scanResultExtraInfo,
            scanModeText);
    }

    /// <summary>
    /// The logged-in user's configuration is fetched on every call, and MaxBarcodeCharacters is
    /// read through Value.
    /// </summary>
    protected async Task<string> ApplyMaxBarcodeCharactersOption(string value)
    {
        var user = _authContext.LoggedInUser;
        var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(user.Id);
        var maxCharacters = userConfiguration.MaxBarcodeCharacters.Value;

        // Null, blank or shorter values come back unchanged. With a limit of 10, a 12-character
        // code becomes its first 10 characters, and a code of exactly 10 comes back with the same
        // text.
        if (string.IsNullOrWhiteSpace(value) || value.Length < maxCharacters)
            return value;

        return value.Substring(0, maxCharacters);
    }
}
