/*
 * Scanner device abstraction with lifecycle and read calls, plus events for scanned data and for
 * connection state changes.
 */
namespace AccessControl.ViewModels.Infrastructure.Scanning;

public interface IScanner
{
    string DeviceName { get; }

    event EventHandler<StatusEventArgs> OnScanDataCollected;
    event EventHandler<bool> OnConnectedChanged;

    void Read();
    void Enable();
    void Disable();
    void GetStatus();
    void Initialize();
}
