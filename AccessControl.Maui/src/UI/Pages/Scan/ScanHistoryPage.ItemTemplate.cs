/*
 * Shows a scan history page whose XAML UI is loaded in the constructor and bound to an injected
 * view model. Each time the page receives navigation query attributes, it applies the status bar
 * theme from the view model's device settings. A row template, built in code, lays out each scan
 * entry in a two-row grid. The grid's background colour comes from the scan result through a
 * converter resource, and a separator follows the grid. The template reads spacing, fonts, icons
 * and styles from the page's Resources each time a row is created.
 */
using AccessControl.Maui.UI.Controls;
using AccessControl.ViewModels.Scan;
using CommunityToolkit.Maui.Markup;

namespace AccessControl.Maui.UI.Pages.Scan;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ScanHistoryPage : ContentPage, IQueryAttributable
{
    public ScanHistoryPage(ScanHistoryViewModel viewModel)
	{
		InitializeComponent();

        // The same view model is the ancestor binding context that the row button's command
        // binding searches for.
        BindingContext = viewModel;
    }

    /// <summary>
    /// Shell calls this with the navigation's query parameters, but the dictionary is ignored and
    /// only the theme is refreshed.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // If the binding context is null or of another type, the theme is left unchanged.
        if (BindingContext is ScanHistoryViewModel viewModel)
        {
            ThemeUtil.ForceStatusBarTheme(this, viewModel.Device.Theme);
        }
    }

    private DataTemplate LoadDataTemplate()
    {
        // The factory runs once per item, so every row gets its own views, and paths without a
        // source bind to that item. A missing resource key or a resource of another type throws
        // while the row is being built.
        return new DataTemplate(() =>
        {
            // The columns are Auto, Auto, a fixed 60 and Star. Row 0 holds the icon button
            // (spanning both rows), the barcode, the scan time and the action text. Row 1 holds
            // area and entrance under the barcode and the device under the action, leaving column
            // 2 empty. The time format HH\:mm escapes the colon and gives 24-hour time, so 2:05 PM
            // shows as 14:05.
            var grid = new Grid
            {
                ColumnSpacing = 6,
                Padding = new Thickness(
                    top: (double)this.Resources["Space_S"],
                    left: (double)this.Resources["Space_S"],
                    right: (double)this.Resources["Space_S"],
                    bottom: (double)this.Resources["Space_S"]),
                ColumnDefinitions =
                {
                    new ColumnDefinition() { Width = GridLength.Auto },
                    new ColumnDefinition() { Width = GridLength.Auto },
                    new ColumnDefinition() { Width = 60 },
                    new ColumnDefinition() { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition() { Height = GridLength.Star },
                    new RowDefinition() { Height = GridLength.Star }
                },
                Children =
                {
                    new Button
                    {
                        // The button shows only when the item's HasEvent is true. Its command
                        // lives on the page's ScanHistoryViewModel, not on the item, and the
                        // item's BarcodeId is passed as the parameter.
                        Text = (string)this.Resources["IconClockRotateLeft"],
                        Style = (Style)this.Resources["IconButtonStyle"],
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        TextColor = Colors.White
                    }.Row(0).Column(0).RowSpan(2)
                    .Bind(VisualElement.IsVisibleProperty, path: "HasEvent")
                    .Bind(Button.CommandProperty, path: "GoToBarcodeScanHistoryCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ScanHistoryViewModel)))
                    .Bind(Button.CommandParameterProperty, path: "BarcodeId"),
                    new Label
                    {
                        FontFamily = (string)this.Resources["FontRobotoMedium"],
                        Style = (Style)this.Resources["ContentPrimaryLabelStyle"],
                        VerticalOptions = LayoutOptions.Center,
                        TextColor = Colors.White
                    }.Row(0).Column(1).Bind(Label.TextProperty, path: "Barcode"),
                    new Label
                    {
                        Style = (Style)this.Resources["ContentPrimaryLabelStyle"],
                        VerticalOptions = LayoutOptions.Center,
                        TextColor = Colors.White
                    }.Row(0).Column(2).Bind(Label.TextProperty, path: "ScanDate", stringFormat: "{0:HH\\:mm}"),
                    new Label
                    {
                        Style = (Style)this.Resources["CaptionPrimaryLabelStyle"],
                        VerticalOptions = LayoutOptions.Center,
                        TextColor = Colors.White
                    }.Row(0).Column(3).Bind(Label.TextProperty, path: "ActionText").End(),
                    new Grid
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition() { Width = GridLength.Auto },
                            new ColumnDefinition() { Width = GridLength.Auto }
                        },
                        Children =
                        {
                            new Label
                            {
                                // This nested grid sits in row 1, column 1. The area uses the
                                // Header named size, and the entrance follows it with a 4-unit
                                // left margin.
                                Style = (Style)this.Resources["CaptionPrimaryLabelStyle"],
                                FontSize = Device.GetNamedSize(NamedSize.Header, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Center,
                            }.Column(0).Bind(Label.TextProperty, path: "Area"),
                            new Label
                            {
                                Style = (Style)this.Resources["CaptionSecondaryLabelStyle"],
                                VerticalOptions = LayoutOptions.Center,
                                Margin = new Thickness(left: 4, 0, 0, 0),
                            }.Column(1).Bind(Label.TextProperty, path: "Entrance"),
                        }
                    }.Row(1).Column(1),
                    new Label
                    {
                        Style = (Style)this.Resources["CaptionPrimaryLabelStyle"],
                        VerticalOptions = LayoutOptions.Center,
                        TextColor = Colors.White
                    }.Row(1).Column(3).Bind(Label.TextProperty, path: "Device").End(),
                },
            }.Bind(VisualElement.BackgroundColorProperty, path: "ScanResult",
                converter: (IValueConverter)this.Resources["ScanResultTypeToColorConverter"]);

            // A new separator per row keeps adjacent entries visually divided.
            var contentSeparator = new ContentSeparator();

            // The separator is stacked under the grid, outside its coloured background.
            var verticalStackLayout = new VerticalStackLayout
            {
                grid,
                contentSeparator
            };

            return verticalStackLayout;
        });
    }
}
