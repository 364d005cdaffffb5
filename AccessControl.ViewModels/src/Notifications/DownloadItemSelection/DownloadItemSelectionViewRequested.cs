/*
 * MediatR notification carrying a list of event search result items. Selection holds the caller's
 * list reference, so later changes to that list are visible through it.
 */
using System.Collections.Generic;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using MediatR;

namespace AccessControl.ViewModels.Notifications.DownloadItemSelection;

public class DownloadItemSelectionViewRequested : INotification
{
    public List<EventSearchResultItemViewModel> Selection { get; private set; }

    public DownloadItemSelectionViewRequested(List<EventSearchResultItemViewModel> selection)
    {
        Selection = selection;
    }
}
