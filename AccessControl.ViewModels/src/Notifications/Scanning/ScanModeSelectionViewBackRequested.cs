/*
 * MediatR notification carrying the chosen ScanMode as its selection; only the constructor sets
 * it.
 */
using MediatR;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Notifications.Scanning;

public class ScanModeSelectionViewBackRequested : INotification
{
    public ScanMode Selection { get; private set; }

    public ScanModeSelectionViewBackRequested(ScanMode selection)
    {
        Selection = selection;
    }
}
