/*
 * Disposable external scanner handler that reports barcodes as strings and connection changes,
 * with reading started and stopped explicitly.
 */
namespace AccessControl.ViewModels.Infrastructure.Scanning.Zebra;
public interface IExternalScannerHandler : IDisposable
{
    event EventHandler<string> BarcodeDetected;
    event EventHandler<bool> ConnectedChanged;
    bool IsConnected { get; }
    string DisplayName { get; }

    void Initialize();
    void StartReading();
    void StopReading();
}
