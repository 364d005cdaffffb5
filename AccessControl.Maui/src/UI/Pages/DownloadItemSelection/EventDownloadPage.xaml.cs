/*
 * Hosts the event download view model, taking Events and AreaConfigurationId from navigation query
 * parameters and passing them to the view model as lifecycle init arguments.
 */
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.DownloadItemSelection;
using AccessControl.ViewModels.DownloadItemSelection.Model;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

[QueryProperty(nameof(Events), nameof(Events))]
[QueryProperty(nameof(AreaConfigurationId), nameof(AreaConfigurationId))]
public partial class EventDownloadPage : ContentPage
{
    public List<EventHeader> Events { get; set; }

    public long AreaConfigurationId { get; set; }

    public EventDownloadPage(EventDownloadViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

        // The factory reads the query properties only when it is invoked; an id of zero or less
        // selects the events-only arguments.
        this.AttachLifecycleToViewModel<DownloadViewModelInitArgs>(viewModel,
            () => 0L < AreaConfigurationId
                ? new DownloadViewModelInitArgs((int)AreaConfigurationId, Events) 
                : new DownloadViewModelInitArgs(Events));
    }
}
