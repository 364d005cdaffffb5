/*
 * Binds the event-selection page to its view model and passes navigation-supplied pre-selected
 * event IDs into the view model's initialization arguments.
 */
namespace AccessControl.Maui.UI.Pages.Scan;


using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Scan;

public partial class EventSelectorPage : ContentPage, IQueryAttributable
{
    public IReadOnlyCollection<long> PreSelectedEvents { get; set; }

    public EventSelectorPage(EventSelectorViewModel viewModel)
    {
        this.InitializeComponent();
        this.BindingContext = viewModel;

        // The lambda reads PreSelectedEvents only when invoked, so IDs applied after construction
        // can still reach the init args.
        this.AttachLifecycleToViewModel(viewModel, () =>
        {
            return new EventSelectorViewModelInitArgs(this.PreSelectedEvents);
        });
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A missing key, or a value that is not a read-only collection of longs, leaves the
        // property null.
        this.PreSelectedEvents = query.TryGetValue("PreSelectedEvents", out var selectedEvents) ? selectedEvents as IReadOnlyCollection<long> : null;
    }
}
