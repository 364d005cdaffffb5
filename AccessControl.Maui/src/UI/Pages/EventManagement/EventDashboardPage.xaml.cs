/*
 * Creates the event dashboard page, sets the given view model as its binding context, then passes
 * it to the lifecycle attachment helper.
 */
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.EventManagement;

namespace AccessControl.Maui.UI.Pages.EventManagement;

public partial class EventDashboardPage
{
    public EventDashboardPage(EventDashboardViewModel viewModel)
    {
        InitializeComponent();
        // A null view model throws here, before the page gets a binding context or lifecycle
        // attachment.
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        this.AttachLifecycleToViewModel(viewModel);
    }
}
