/*
 * MediatR notification carrying the scan mode to preselect and a flag saying whether the area is
 * pass-out; both are set once by the constructor.
 */
using MediatR;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Notifications.Scanning;

public class ScanModeSelectionViewRequested : INotification
{
    public ScanMode PreSelectedScanMode { get; private set; }
    public bool AreaIsPassOut { get; private set; }

    public ScanModeSelectionViewRequested(ScanMode preSelectedScanMode, bool areaIsPassOut)
    {
        PreSelectedScanMode = preSelectedScanMode;
        AreaIsPassOut = areaIsPassOut;
    }
}
