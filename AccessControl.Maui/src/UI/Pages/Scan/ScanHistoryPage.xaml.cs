/*
 * Displays scan history bound to a view model: the constructor sets the binding context and links
 * page lifecycle to it, and navigation query values are forwarded to the view model's scan
 * settings.
 */
using System;
using System.Collections.Generic;
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Scan;
using AccessControl.Data.Model;
using Microsoft.Maui.Controls;

namespace AccessControl.Maui.UI.Pages.Scan;

public partial class ScanHistoryPage : IQueryAttributable
{
    public ScanHistoryPage(ScanHistoryViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

        this.AttachLifecycleToViewModel(viewModel);
    }
    
    public IReadOnlyCollection<Event> SelectedEvents
    {
        set
        {
            // Silently ignores the value if the binding context has been replaced by another type.
            if (BindingContext is ScanHistoryViewModel vm)
            {
                vm.ScanSettings.ChangeToEvents(value);
            }
        }
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A missing key or a value of another type passes null onward; the trailing ! only
        // silences the nullable warning.
        SelectedEvents = (query.TryGetValue(nameof(SelectedEvents), out var value) ? value as IReadOnlyCollection<Event> : null)!;
    }
}
