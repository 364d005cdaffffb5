/*
 * Hosts the ticket-type report page by binding the injected view model and tying the page
 * lifecycle to it. Write-only selection properties forward navigation values to that view model:
 * area and entrance arrive as query properties, and events are read by key from the query
 * dictionary.
 */
using AccessControl.Data.Model;
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Reports;

namespace AccessControl.Maui.UI.Pages.Reports;

[QueryProperty(nameof(SelectedArea), nameof(SelectedArea))]
[QueryProperty(nameof(SelectedEntrance), nameof(SelectedEntrance))]
public partial class ReportsByTicketTypePage : ContentPage, IQueryAttributable
{
    public ReportsByTicketTypePage(ReportByTicketTypeViewModel viewModel)
    {
        InitializeComponent();

        // A null view model throws here, before any selection setter can run; each setter forwards
        // only while the binding context is this view model type.
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

        this.AttachLifecycleToViewModel(viewModel);
    }

    /// <summary>
    /// Allow binary data to be set through Shell.Current.GoToAsync().
    /// </summary>
    public IReadOnlyCollection<Event> SelectedEvents
    {
        // ApplyQueryAttributes assigns this on every query, passing null when the key is absent or
        // its value is not an event collection.
        set
        {
            if (BindingContext is ReportByTicketTypeViewModel viewModel)
            { viewModel.SelectEvents(value); }
        }
    }

    /// <summary>
    /// Allow binary data to be set through Shell.Current.GoToAsync().
    /// </summary>
    public Area? SelectedArea
    {
        set
        {
            if (BindingContext is ReportByTicketTypeViewModel viewModel)
            { viewModel.SelectArea(value); }
        }
    }

    /// <summary>
    /// Allow binary data to be set through Shell.Current.GoToAsync().
    /// </summary>
    public Entrance? SelectedEntrance
    {
        set
        {
            if (BindingContext is ReportByTicketTypeViewModel viewModel)
            { viewModel.SelectEntrance(value); }
        }
    }

    /// <inheritdoc/>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
        => SelectedEvents = query.TryGetValue(nameof(SelectedEvents), out var events) 
            ? events as IReadOnlyCollection<Event>
            : default;
}
