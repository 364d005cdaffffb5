/*
 * No-op IScanner reporting device name "N/A": every method does nothing and neither event is
 * raised, so subscribers get no scan data or connection changes.
 */
using AccessControl.ViewModels.Infrastructure.Scanning;
using System;

namespace AccessControl.Maui.Infrastructure;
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
