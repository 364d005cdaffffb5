/*
 * Holds a single settable name string, with no logic of its own.
 */
namespace AccessControl.ViewModels.DownloadItemSelection;

public class AreaName
{
    public string Name { get; set; }
}
