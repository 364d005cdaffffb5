/*
 * Shows a page whose binding context is the injected view model, takes EventId from the navigation
 * query and ties the page lifecycle to the view model.
 */
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.EventManagement;

namespace AccessControl.Maui.UI.Pages.EventManagement;

[XamlCompilation(XamlCompilationOptions.Compile)]
[QueryProperty(nameof(EventId), nameof(EventId))]
public partial class TicketTypeSelectorPage : ContentPage
{
    public long EventId { get; set; }
    public TicketTypeSelectorPage(TicketTypeSelectorViewModel ticketTypeSelectorViewModel)
    {
        InitializeComponent();

        BindingContext = ticketTypeSelectorViewModel ?? throw new ArgumentNullException(nameof(ticketTypeSelectorViewModel));
        // The lambda reads EventId each time it runs, not at construction, so it sees a value the
        // query property sets afterwards.
        this.AttachLifecycleToViewModel(ticketTypeSelectorViewModel, () => new TicketTypeSelectorViewModelInitArgs(EventId, null));
    }
}
