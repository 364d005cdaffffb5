/*
 * Shows order details for a scanned barcode: Shell query values EventId and Barcode are pushed
 * into the view model, whose lifecycle is attached with init arguments built from them.
 */
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Scan;

namespace AccessControl.Maui.UI.Pages.Scan;

[QueryProperty(nameof(EventId), nameof(EventId))]
[QueryProperty(nameof(Barcode), nameof(Barcode))]
public partial class OrderDetailsPage : ContentPage
{
    private long _eventId;
    private string _barcode;

    public long EventId
    {
        get => _eventId;
        set
        {
            // If the binding context is not this view model, the value is dropped and the field
            // keeps its old value.
            if (BindingContext is OrderDetailsViewModel viewModel)
                viewModel.EventId = _eventId = value;
        }
    }

    public string Barcode
    {
        get => _barcode;
        set
        {
            if (BindingContext is OrderDetailsViewModel viewModel)
                viewModel.Barcode = _barcode = value;
        }
    }

    public OrderDetailsPage(OrderDetailsViewModel viewModel)
    {
        InitializeComponent();

        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        // The lambda reads the properties when it runs, so it picks up query values set after
        // construction.
        this.AttachLifecycleToViewModel(viewModel, () => 
            new OrderDetailsViewModelInitArgs(EventId, Barcode));
    }
}
