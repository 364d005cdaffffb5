/*
 * MediatR notification carrying the Language that LanguageSelectorViewModel's SelectLanguage
 * command receives and publishes, and Selection is assigned only by the constructor.
 */
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using MediatR;

namespace AccessControl.ViewModels.Notifications.DownloadItemSelection;

using AccessControl.Data.Model;

using MediatR;

public class LanguageSelectionViewBackRequested : INotification
{
    public Language Selection { get; private set; }
    
    public LanguageSelectionViewBackRequested(Language selection)
    {
        Selection = selection;
    }
}
