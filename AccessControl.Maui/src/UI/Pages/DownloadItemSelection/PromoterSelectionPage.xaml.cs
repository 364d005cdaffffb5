/*
 * Constructor builds the XAML-defined promoter selection view, binds it to the supplied view model
 * and links page lifecycle to it.
 */
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.DownloadItemSelection;
using Microsoft.Maui.Controls;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

public partial class PromoterSelectionPage : ContentPage
{
    public PromoterSelectionPage(PromoterSelectionViewModel viewModel)
    {
        InitializeComponent();
        // XAML bindings resolve against this view model.
        BindingContext = viewModel;
        this.AttachLifecycleToViewModel(viewModel);
    }
}
