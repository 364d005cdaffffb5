/*
 * Holds a partner site's ID and name, and ToString returns the name for display.
 */
namespace AccessControl.ViewModels.DownloadItemSelection.ListItems;

public class PartnerSiteListItemViewModel
{
    public int Id { get; set; }

    public string Name { get; set; }

    public override string ToString () => Name;
}
