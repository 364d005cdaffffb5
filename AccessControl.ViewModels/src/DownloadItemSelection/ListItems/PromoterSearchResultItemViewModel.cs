/*
 * Read-only pair of ID and name for one promoter search result, with both values set only by the
 * constructor.
 */
namespace AccessControl.ViewModels.DownloadItemSelection.ListItems;

public class PromoterSearchResultItemViewModel
{
    public int Id { get; }

    public string Name { get; }

    public PromoterSearchResultItemViewModel(int id, string name)
    {
        Id = id;
        Name = name;
    }
}
