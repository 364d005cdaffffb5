/*
 * Binds the injected event details view model and passes it the ShowCode that Shell navigation
 * supplies as a query parameter.
 */
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.DownloadItemSelection;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

[QueryProperty(nameof(ShowCode), nameof(ShowCode))]
public partial class EventDetailsPage : ContentPage
{
    public long ShowCode
    {
        get;
        set;
    }
    
    public EventDetailsPage(EventDetailsViewModel viewModel)
    {
        InitializeComponent();

        BindingContext = viewModel;
        // The lambda reads ShowCode only when invoked, not during construction.
        this.AttachLifecycleToViewModel(viewModel, () => new EventDetailsViewModelInitArgs(ShowCode));
    }
}
