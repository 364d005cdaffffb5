/*
 * Holds the current ScanConfiguration and routes barcodes from an external scanner into the app.
 * Setting ListenToExternalScanner starts or stops the scanner together with an Rx subscription to
 * its BarcodeDetected event; each barcode becomes a deferred async operation, and Concat runs them
 * one after another in arrival order. While IsDownloadItemSelection is set, a barcode is treated
 * as a device-configuration QR code that may open the download view; otherwise it is sent through
 * the mediator as a BarcodeScanRequested with the configuration current at that moment. Dispose
 * detaches the scanner.
 */
using AccessControl.Core.Factories.Interfaces;
using AccessControl.Core.Services;
using AccessControl.ViewModels.DownloadItemSelection.Model;
using AccessControl.ViewModels.Infrastructure.Scanning.Zebra;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Notifications.DownloadItemSelection;
using AccessControl.ViewModels.Notifications.Scanning;
using AccessControl.ViewModels.Requests;
using CommunityToolkit.Mvvm.ComponentModel;
using FluentResults;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace AccessControl.ViewModels.Context;

public sealed partial class ScanContext : ObservableObject, IScanContext
{
    private readonly IScanConfigurationFactory _scanConfigurationFactory;
    private readonly IExternalScannerHandler _externalScanner;
    private readonly MediatR.IMediator _mediator;
    private readonly Core.Services.Interfaces.IDeviceConfigurationService _deviceConfigurationService;
    private IDisposable _barcodeScanObserver;
    [ObservableProperty] private bool _listenToExternalScanner;
    private bool _disposedValue;

    public ScanConfiguration ScanConfiguration { get; private set; }

    public bool IsDownloadItemSelection { get; set; }

    public bool IsScanningSection { get; set; }

    private bool IsAttachedToExternalScanner => _barcodeScanObserver != null;

    public ScanContext(IScanConfigurationFactory scanConfigurationFactory,
                       IExternalScannerHandler externalScanner,
                       MediatR.IMediator mediator,
                       Core.Services.Interfaces.IDeviceConfigurationService deviceConfigurationService)
    {
        _scanConfigurationFactory = scanConfigurationFactory ?? throw new ArgumentNullException(nameof(scanConfigurationFactory));
        _externalScanner = externalScanner ?? throw new ArgumentNullException(nameof(externalScanner));
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _deviceConfigurationService = deviceConfigurationService ?? throw new ArgumentNullException(nameof(deviceConfigurationService));
        // Blocks the constructor until the configuration is fetched; ConfigureAwait(false) keeps
        // the factory's continuations off the caller's synchronization context.
        ScanConfiguration = _scanConfigurationFactory.GetScanConfigurationAsync().ConfigureAwait(false).GetAwaiter().GetResult();
    }

    public async Task ReloadAsync()
    {
        var config = await _scanConfigurationFactory.GetScanConfigurationAsync();
        ScanConfiguration = config;
        // The instance is replaced first, so scans processed from here on use the new
        // configuration while it reloads.
        await ScanConfiguration.ReloadAsync(true);
    }

    private void AttachToExternalScanner()
    {
        // Guarded by the subscription field, so repeated attaches do not initialize or start the
        // scanner twice.
        if (!IsAttachedToExternalScanner)
        {
            _externalScanner.Initialize();
            _externalScanner.StartReading();
            // IsDownloadItemSelection and ScanConfiguration are read inside the lambda when each
            // scan is processed, not when the subscription is made, and the token FromAsync passes
            // in is cancelled when the subscription is disposed.
            _barcodeScanObserver = Observable.FromEventPattern<string>(_externalScanner, nameof(IExternalScannerHandler.BarcodeDetected))
                .Select(e => Observable.FromAsync(
                    token =>
                {
                    if (IsDownloadItemSelection)
                        return HandleQRPushNotification(e.EventArgs, token);

                    return _mediator.Send(new BarcodeScanRequested(e.EventArgs, ScanConfiguration)
                                        , token);
                }))
                .Concat()
                .Subscribe();
        }
    }

    private void DetachFromExternalScanner()
    {
        if (IsAttachedToExternalScanner)
        {
            _externalScanner.StopReading();
            _barcodeScanObserver?.Dispose();
            // Clearing the field makes the next attach initialize and start the scanner again.
            _barcodeScanObserver = null;
        }
    }

    /// <summary>
    /// Parses the barcode text as camel-case JSON; a code with a device configuration id saves that
    /// configuration and, when the save returns at least one event, publishes DownloadViewRequested
    /// with one header per event, start times converted to local time. Any exception, including
    /// invalid JSON, ends the task quietly.
    /// </summary>
    private Task HandleQRPushNotification(string notification, CancellationToken cancellationToken)
    {
        return Task.Run(async () =>
        {
		    try
		    {
                var jsonSerializerOptions = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
                var dto = JsonSerializer.Deserialize<Abstractions.DeviceConfigurationQRCodeDto>(notification,
                                                                                   jsonSerializerOptions);

                if (dto?.DeviceConfigurationId != null)
                {
                    var eventHeaders = await _deviceConfigurationService.SaveConfigurationAsync(dto.DeviceConfigurationId.Value,
                                                                                       cancellationToken);
                    if (eventHeaders.IsSuccess && eventHeaders.Value.Item1.Count() > 0)
                        await _mediator.Publish(new DownloadViewRequested(eventHeaders.Value.Item1.Select(w => new EventHeader
                        {
                            EventId = w.Id,
                            EventName = w.EventName,
                            Start = w.Start?.ToLocalTime(),

                            TicketTypes = w.TicketTypes
                        })), cancellationToken);
                }
            }
            catch { }
        }, cancellationToken);
    }

    private void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls detach only once.
        if (!_disposedValue)
        {
            if (disposing)
            {
                DetachFromExternalScanner();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Called by the generated ListenToExternalScanner setter when the value changes.
    /// </summary>
    partial void OnListenToExternalScannerChanged(bool value)
    {
        if (value)
            AttachToExternalScanner();
        else
            DetachFromExternalScanner();
    }
}
