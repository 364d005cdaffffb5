/*
 * Scanner with no behaviour: every method is empty, neither event is ever raised, and the device
 * name is the fixed text N/A.
 */
using AccessControl.ViewModels.Infrastructure.Scanning;

namespace AccessControl.Maui.Platforms.Android.Scanning;

internal class UnknownScanner : IScanner
{
    public string DeviceName => "N/A";

    public event EventHandler<StatusEventArgs>? OnScanDataCollected;
    public event EventHandler<bool>? OnConnectedChanged;

    public void Disable()
    {
    }

    public void Enable()
    {
    }

    public void GetStatus()
    {
    }

    public void Initialize()
    {
    }

    public void Read()
    {
    }
}
