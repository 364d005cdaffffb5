/*
 * Hosts a BarcodeScanHistoryViewModel: Shell query values pass through the setters into both the
 * page fields and the view model, and lifecycle init args are later built from those fields.
 */
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Scan;
using Microsoft.Maui.Controls;
using System;

namespace AccessControl.Maui.UI.Pages.Scan;

[QueryProperty(nameof(Barcode), nameof(Barcode))]
[QueryProperty(nameof(EventId), nameof(EventId))]
public partial class BarcodeScanHistoryPage : ContentPage
{
    private string _barcodeId;
    private long _eventId;

    
    public string Barcode
    {
        private get
        { return _barcodeId; }
        set
        {
            // The field is written only when the binding context is this view model, so a value
            // set while it is anything else is dropped.
            if (BindingContext is BarcodeScanHistoryViewModel viewModel)
            {
                viewModel.Barcode = _barcodeId = value;
            }
        }
    }

    
    public long EventId
    {
        private get 
        { return _eventId; }
        set
        {
            if (BindingContext is BarcodeScanHistoryViewModel viewModel)
            {
                viewModel.EventId = _eventId = value;
            }
        }
    }

    public BarcodeScanHistoryPage(BarcodeScanHistoryViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        // The lambda reads EventId and Barcode when the lifecycle calls it, so query values
        // applied after construction still reach the init args.
        this.AttachLifecycleToViewModel(viewModel, () => new BarcodeScanHistoryInitArgs(EventId, Barcode, null));
    }
}
