/*
 * Passes navigation query values for events, area and entrance to the page's
 * ReportTotalsViewModel, each through that view model's matching Select method. The QueryProperty
 * attributes map the area and entrance setters, while events come through ApplyQueryAttributes.
 */
using AccessControl.Data.Model;
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Reports;

using Microsoft.Maui.Controls;

namespace AccessControl.Maui.UI.Pages.Reports;

[QueryProperty(nameof(SelectedArea), "SelectedArea")]
[QueryProperty(nameof(SelectedEntrance), "SelectedEntrance")]
public partial class ReportTotalsPage : ContentPage, IQueryAttributable
{
    public ReportTotalsPage(ReportTotalsViewModel viewModel)
    {
        InitializeComponent();

        // A null view model throws at once, so the type checks in the setters below only fail if
        // BindingContext is replaced later.
        this.BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        this.AttachLifecycleToViewModel(viewModel);
    }
    
    // Public properties for query binding
    public IReadOnlyCollection<Event> SelectedEvents
    {
        set { if (BindingContext is ReportTotalsViewModel viewModel) viewModel.SelectEvents(value); }
    }
    
    public Area SelectedArea
    {
        set { if (BindingContext is ReportTotalsViewModel viewModel) viewModel.SelectArea(value); }
    }
    
    public Entrance SelectedEntrance
    {
        set { if (BindingContext is ReportTotalsViewModel viewModel) viewModel.SelectEntrance(value); }
    }
    
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A missing key, or a value that is not an IReadOnlyCollection<Event>, still calls
        // SelectEvents, passing null.
        SelectedEvents = query.TryGetValue("SelectedEvents", out var value) 
            ? value as IReadOnlyCollection<Event> 
            : null;
    }
}
