/*
 * Event search page that takes a promoter passed as a navigation query parameter, hands it to its
 * view model, and binds that view model to the page and its lifecycle.
 */
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.DownloadItemSelection;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

[QueryProperty(nameof(SelectedPromoter), nameof(SelectedPromoter))]
public partial class EventSearchPage : ContentPage
{
    /// <summary>
    /// Write-only; the promoter is forwarded to the view model and is dropped if the binding
    /// context is not an EventSearchViewModel.
    /// </summary>
    public PromoterSearchResultItemViewModel SelectedPromoter
    {
        set
        {
            if (BindingContext is EventSearchViewModel viewModel)
            {
                viewModel.SetPromoter(value);
            }
        }
    }

    public EventSearchPage(EventSearchViewModel viewModel)
    {
        InitializeComponent();
        // Result rows are built by EventSearchResultTemplate, which is given this page.
        searchResults.ItemTemplate = new DataTemplate(new EventSearchResultTemplate(this).LoadDataTemplate);

        BindingContext = viewModel;

        this.AttachLifecycleToViewModel(viewModel);
    }
}
