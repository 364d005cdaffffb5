/*
 * Hosts the download item selection view model and accepts selected events or an area
 * configuration passed back as Shell query parameters, forwarding each to the view model's
 * AddToSelection. The constructor sets up the template selector, binding context and lifecycle
 * hookup before any query value arrives.
 */
using AccessControl.Maui.UI.DataTemplateSelectors;
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.DownloadItemSelection;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

[QueryProperty(nameof(SelectedEvents), nameof(SelectedEvents))]
[QueryProperty(nameof (SelectedAreaConfiguration), nameof (SelectedAreaConfiguration))]
public partial class DownloadItemSelectionPage : ContentPage
{
    public DownloadItemSelectionPage(DownloadItemSelectionViewModel viewModel)
    {
        InitializeComponent();
        ((DownloadSelectionDataTemplateSelector)Resources["ItemTemplateSelector"]).Events = CreateEventSelectionItemTemplate();
        BindingContext = viewModel;
        this.AttachLifecycleToViewModel(viewModel);
    }

    public List<EventSearchResultItemViewModel> SelectedEvents
    {
        set
        {
            // A null or empty list changes nothing, so returning without a selection keeps the
            // current one.
            if (value is not null && value.Any())
            {
                if (BindingContext is DownloadItemSelectionViewModel viewModel)
                {
                    viewModel.AddToSelection(value);
                }
            }
        }
    }

    public AreaConfigurationListItem SelectedAreaConfiguration
    {
        set
        {
            if (value is not null)
            {
                if (BindingContext is DownloadItemSelectionViewModel viewModel)
                {
                    viewModel.AddToSelection(value);
                }
            }
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The expander collapses each time the page reappears.
        btnChangeItems.IsExpanded = false;
    }
}
