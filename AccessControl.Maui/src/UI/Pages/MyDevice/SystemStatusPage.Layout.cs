/*
 * Builds the system status page in code. Each row pairs a caption with a control bound to the
 * page's BindingContext, showing connection flags, network details and battery fields. Red
 * warnings appear only while a connection flag is false.
 */
using AccessControl.ViewModels.Infrastructure;
using IBattery = AccessControl.ViewModels.Infrastructure.IBattery;
using AccessControl.ViewModels.MyDevice;
using CommunityToolkit.Maui.Converters;

namespace AccessControl.Maui.UI.Pages.MyDevice;

public partial class SystemStatusPage : ContentPage
{
    private Button btnGoToLoginPage;

    private void InitializeComponent()
    {
        Title = "System status";

        var internetConnection = new CheckBox { IsEnabled = false };
        internetConnection.SetBinding(CheckBox.IsCheckedProperty, nameof(SystemStatusViewModel.InternetConnection));
        var internetWarning = new Label { Text = "No internet connection", TextColor = Colors.Red };
        internetWarning.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(nameof(SystemStatusViewModel.InternetConnection), BindingMode.OneWay, new InvertedBoolConverter()));

        var apiConnection = new CheckBox { IsEnabled = false };
        apiConnection.SetBinding(CheckBox.IsCheckedProperty, nameof(SystemStatusViewModel.ApiConnection));
        var apiWarning = new Label { Text = "No connection to the server", TextColor = Colors.Red };
        apiWarning.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(nameof(SystemStatusViewModel.ApiConnection), BindingMode.OneWay, new InvertedBoolConverter()));

        var localIpAddress = CreateValueLabel(nameof(SystemStatusViewModel.LocalIpAddress), null, new IsStringNotNullOrEmptyConverter());
        var publicIpAddress = CreateValueLabel(nameof(SystemStatusViewModel.PublicIpAddress), null, new IsStringNotNullOrEmptyConverter());
        var pingTime = CreateValueLabel(nameof(SystemStatusViewModel.PingTime), "{0} ms", new IsNotNullConverter());
        var wifiSsid = CreateValueLabel(nameof(SystemStatusViewModel.WifiSsid), null, new IsStringNotNullOrEmptyConverter());
        var wifiRssi = CreateValueLabel(nameof(SystemStatusViewModel.WifiRssi), "{0} dBm", new IsNotNullConverter());

        var energySaverStatus = CreateBatteryLabel(nameof(IBattery.EnergySaverStatus));
        var chargeLevel = CreateBatteryLabel(nameof(IBattery.ChargeLevel), "{0}%");
        var batteryState = CreateBatteryLabel(nameof(IBattery.State));
        var batteryHealth = CreateBatteryLabel(nameof(IBattery.Health));
        var powerSource = CreateBatteryLabel(nameof(IBattery.PowerSource));

        var loginButton = btnGoToLoginPage = new Button { Text = "Go to login" };
        loginButton.SetBinding(Button.CommandProperty, nameof(SystemStatusViewModel.GoToLoginPageCommand));

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 20,
                Spacing = 12,
                Children =
                {
                    CreateRow("Internet connection", internetConnection),
                    internetWarning,
                    CreateRow("Server connection", apiConnection),
                    apiWarning,
                    CreateRow("Local IP address", localIpAddress),
                    CreateRow("Public IP address", publicIpAddress),
                    CreateRow("Ping time", pingTime),
                    CreateRow("Wi-Fi network", wifiSsid),
                    CreateRow("Wi-Fi signal", wifiRssi),
                    CreateRow("Energy saver", energySaverStatus),
                    CreateRow("Battery charge", chargeLevel),
                    CreateRow("Battery state", batteryState),
                    CreateRow("Battery health", batteryHealth),
                    CreateRow("Power source", powerSource),
                    loginButton
                }
            }
        };
    }

    /// <summary>
    /// Text and visibility bind to the same path, so only the value label hides when the converter
    /// rejects the value; the caption stays. For example, ping time reads "42 ms" only while
    /// PingTime is non-null.
    /// </summary>
    private static Label CreateValueLabel(string path, string? stringFormat, IValueConverter visibilityConverter)
    {
        var label = new Label { HorizontalTextAlignment = TextAlignment.End };
        label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
        label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: visibilityConverter));
        return label;
    }

    private static Label CreateBatteryLabel(string property, string? stringFormat = null)
    {
        var label = new Label { HorizontalTextAlignment = TextAlignment.End };
        // The path runs through the Battery property. For example, Battery.ChargeLevel with "{0}%"
        // shows 80 as "80%". Unlike value labels, these labels are never hidden.
        label.SetBinding(Label.TextProperty,
            new Binding($"{nameof(SystemStatusViewModel.Battery)}.{property}", BindingMode.OneWay, stringFormat: stringFormat));
        return label;
    }

    private static Grid CreateRow(string caption, View value)
    {
        var row = new Grid
        {
            ColumnSpacing = 10,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        row.Add(new Label { Text = caption, VerticalTextAlignment = TextAlignment.Center }, 0, 0);
        row.Add(value, 1, 0);
        return row;
    }
}
