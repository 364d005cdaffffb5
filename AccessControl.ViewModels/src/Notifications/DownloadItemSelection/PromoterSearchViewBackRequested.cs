/*
 * MediatR notification carrying one PromoterSearchResultItemViewModel as Selection, and the
 * private setter means only the constructor assigns it.
 */
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using MediatR;

namespace AccessControl.ViewModels.Notifications.DownloadItemSelection
{
    public class PromoterSearchViewBackRequested : INotification
    {
        public PromoterSearchResultItemViewModel Selection { get; private set; }

        public PromoterSearchViewBackRequested(PromoterSearchResultItemViewModel selection)
        {
            Selection = selection;
        }
    }
}
