/*
 * Builds a data template that shows one scan history entry as a vertical stack of six labels. Each
 * label's text is bound by property name to a property of BarcodeScanHistoryItemViewModel.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using AccessControl.ViewModels.Scan;
using DorvoTia.Scanning.Models;

namespace AccessControl.Maui.UI.Pages.Scan;

public partial class BarcodeScanHistoryPage : ContentPage
{
    private static DataTemplate CreateScanHistoryItemTemplate()
    {
        // The factory lambda runs each time the template creates a view, so every item gets its
        // own labels. The bindings are resolved against that item's BindingContext, and nameof
        // keeps each path in step with the view model's property names.
        return new DataTemplate(() =>
        {
            var scanResultLabel = new Label();
            scanResultLabel.SetBinding(Label.TextProperty, nameof(BarcodeScanHistoryItemViewModel.ScanResult));

            var scanDateLabel = new Label();
            scanDateLabel.SetBinding(Label.TextProperty, nameof(BarcodeScanHistoryItemViewModel.ScanDate));

            var actionTextLabel = new Label();
            actionTextLabel.SetBinding(Label.TextProperty, nameof(BarcodeScanHistoryItemViewModel.ActionText));

            var areaLabel = new Label();
            areaLabel.SetBinding(Label.TextProperty, nameof(BarcodeScanHistoryItemViewModel.Area));

            var entranceLabel = new Label();
            entranceLabel.SetBinding(Label.TextProperty, nameof(BarcodeScanHistoryItemViewModel.Entrance));

            var deviceLabel = new Label();
            deviceLabel.SetBinding(Label.TextProperty, nameof(BarcodeScanHistoryItemViewModel.Device));

            // The order of Children sets the on-screen order from top to bottom: the scan result
            // first and the device last.
            return new VerticalStackLayout
            {
                Children =
                {
                    scanResultLabel,
                    scanDateLabel,
                    actionTextLabel,
                    areaLabel,
                    entranceLabel,
                    deviceLabel
                }
            };
        });
    }
}
