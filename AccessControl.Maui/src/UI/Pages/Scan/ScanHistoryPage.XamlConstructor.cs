/*
 * Builds the scan history page from its XAML markup and receives Shell navigation query
 * parameters, but does nothing with them.
 */
using AccessControl.Maui.Services.Navigation;
using AccessControl.Maui.ViewModels.Navigation;
using AccessControl.Resources.Localizations;
using AccessControl.ViewModels;
using AccessControl.ViewModels.Scan;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Mvvm.Input;

namespace AccessControl.Maui.UI.Pages.Scan;

public partial class ScanHistoryPage : ContentPage, IQueryAttributable
{
    public ScanHistoryPage()
    {
        // Creates the controls declared in the page's XAML, so named elements cannot be used
        // before this call.
        InitializeComponent();
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query) { }
}
