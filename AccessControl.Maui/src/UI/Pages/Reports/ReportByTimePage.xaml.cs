/*
 * Shell page for the time report that hands navigation arguments to its view model. Area and
 * entrance arrive through query properties, and events arrive through the query dictionary. Each
 * write-only setter forwards its value to the matching Select method of the bound
 * ReportByTimeViewModel, and does nothing if the binding context is some other type.
 */
using AccessControl.Data.Model;
using AccessControl.ViewModels.Reports;
using AccessControl.Maui.UI.Lifecycle;

namespace AccessControl.Maui.UI.Pages.Reports;

[QueryProperty(nameof(SelectedArea), nameof(SelectedArea))]
[QueryProperty(nameof(SelectedEntrance), nameof(SelectedEntrance))]
public partial class ReportByTimePage : ContentPage, IQueryAttributable
{
    public ReportByTimePage(ReportByTimeViewModel viewModel)
    {
        InitializeComponent();

        // A null view model fails here, before lifecycle hooks are attached to it.
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        this.AttachLifecycleToViewModel(viewModel);
    }

    public IReadOnlyCollection<Event> SelectedEvents
    {
        set
        {
            if (BindingContext is ReportByTimeViewModel viewModel)
            {
                viewModel.SelectEvents(value);
            }
        }
    }
    
    public Area SelectedArea
    {
        set
        {
            if (BindingContext is ReportByTimeViewModel viewModel)
            {
                viewModel.SelectArea(value);
            }
        }
    }

    public Entrance SelectedEntrance
    {
        set
        {
            if (BindingContext is ReportByTimeViewModel viewModel)
            {
                viewModel.SelectEntrance(value);
            }
        }
    }

    /// <inheritdoc cref="IQueryAttributable.ApplyQueryAttributes(IDictionary{string, object})"/>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A missing key, or a value that is not an event collection, yields null, which is still
        // passed on to SelectEvents.
        SelectedEvents = query.TryGetValue(nameof(SelectedEvents), out var array) &&
                         array is IReadOnlyCollection<Event> events
            ? events
            : null;
    }
}
