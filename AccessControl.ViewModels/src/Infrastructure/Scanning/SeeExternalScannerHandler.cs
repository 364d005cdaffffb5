/*
 * Adapts an IScanner to an external scanner handler. Initialize hooks the scanner's events once
 * and enables the scanner; each scan is stripped of line breaks and handed to a throttler, which
 * calls back to raise BarcodeDetected. Connection changes from the scanner update IsConnected and
 * are forwarded through ConnectedChanged. StartReading and StopReading only enable or disable the
 * scanner, and Dispose disables it and unhooks the handlers.
 */
using AccesControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Infrastructure.Scanning.Zebra;

namespace AccessControl.ViewModels.Infrastructure.Scanning;

/// <summary>
/// Represents a custom implementation of Zebra's IExternalScannerHandler interface.
/// </summary>
public class SeeExternalScannerHandler : IExternalScannerHandler, IDisposable
{
    private IScanner _scanner;
    private readonly IBarcodeReadThrottler _barcodeReadDelayTimer;
    private bool _disposedValue;
    private bool _initialized;

    public event EventHandler<string>? BarcodeDetected;

    public event EventHandler<bool>? ConnectedChanged;
    
    public bool IsConnected { get; private set; }

    public string DisplayName => _scanner.DeviceName;

    public SeeExternalScannerHandler(IScanner scanner, IBarcodeReadThrottler barcodeReadDelayTimer)
    {
        _scanner = scanner ?? throw new ArgumentNullException(nameof(scanner));
        _barcodeReadDelayTimer = barcodeReadDelayTimer ?? throw new ArgumentNullException(nameof(barcodeReadDelayTimer));
        // The callback is registered before any event is hooked, so barcodes reach BarcodeDetected
        // only through the throttler and never directly from ScannedDataCollected.
        _barcodeReadDelayTimer.Initialize(this, barcode => BarcodeDetected?.Invoke(this, barcode));
    }

    public void Dispose()
    {
        // A second Dispose call does nothing.
        if (!_disposedValue)
        {
            if (_scanner != null)
            {
                _scanner.Disable(); // always disable scanner for safety

                _scanner.OnScanDataCollected -= ScannedDataCollected;
                _scanner.OnConnectedChanged -= ScannerConnectedChanged;
            }

            _disposedValue = true;
        }
    }

    public void Initialize()
    {
        // Guards against subscribing the handlers twice, which would pass each scan to the
        // throttler twice.
        if (!_initialized)
        {
            _scanner.OnScanDataCollected += ScannedDataCollected;
            _scanner.OnConnectedChanged += ScannerConnectedChanged;
            _scanner.Enable();
            _scanner.Initialize();
            // Subscribers first see a disconnected state; any later OnConnectedChanged event from
            // the scanner replaces it.
            IsConnected = false;
            ConnectedChanged?.Invoke(this, IsConnected);
            _scanner.GetStatus(); // will call status update event
            _initialized = true;
        }
    }

    #region Start/Stop Reader
    public void StartReading()
    {
        _scanner.Enable();
    }

    public void StopReading()
    {
        _scanner.Disable();
    }
    #endregion

    #region Scanner Event handling
    /// <summary>
    /// Barcodes are splitted up into 2 scanner readings.
    /// First reading ends with \r\n then an extra reading with just \r\n
    /// </summary>
    private void ScannedDataCollected(object? sender, StatusEventArgs a_status)
    {
        // Example: the reading "12345\r\n" becomes "12345", and the trailing reading of only
        // "\r\n" becomes an empty string that is still passed on.
        var barcode = a_status.Data.Replace("\r\n", "");
        barcode = barcode.Replace(Environment.NewLine, "");
        _barcodeReadDelayTimer.BarcodeScanned(this, barcode);
    }

    private void ScannerConnectedChanged(object? sender, bool connected)
    {
        IsConnected = connected;
        ConnectedChanged?.Invoke(this, IsConnected);
    }
    #endregion
}


public class StatusEventArgs : EventArgs
{
    public string Data { get; private set; }

    public string BarcodeType { get; private set; }

    /// <summary>
    /// Without an explicit type, the barcode type is "Unknown".
    /// </summary>
    public StatusEventArgs(string data)
        : this(data, "Unknown")
    {
    }

    public StatusEventArgs(string data, string barcodeType)
    {
        Data = data;
        BarcodeType = barcodeType;
    }
}
