/*
 * A search result row for an event, adding nothing to the inherited bindable event fields.
 */
namespace AccessControl.ViewModels.DownloadItemSelection.ListItems;

public class EventSearchResultItemViewModel : EventListItemBase
{
}
