/*
 * MediatR notification carrying one area configuration list item as its selection; the constructor
 * stores it, and nothing outside the class can reassign it.
 */
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using MediatR;

namespace AccessControl.ViewModels.Notifications.DownloadItemSelection;

public class AreaConfigurationSelectionViewRequested : INotification
{
    public AreaConfigurationListItem Selection { get; private set; }

    public AreaConfigurationSelectionViewRequested(AreaConfigurationListItem selection)
    {
        Selection = selection;
    }
}
