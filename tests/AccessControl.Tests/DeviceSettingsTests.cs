/*
 * Drives the device settings page and the language selector through their view models on the
 * device's main thread. The tests then check that the changes reach the server's store and the
 * local database, and that the language choice sets the culture and the currency format. Every
 * check waits on a condition, because the commands finish asynchronously.
 */
using System.Globalization;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.ViewModels.MyDevice;

namespace AccessControl.Tests;

/// <summary>The device settings page and the language choice.</summary>
public class DeviceSettingsTests
{
    [Fact]
    public void RenameTheDeviceAndChangeTheSyncRateBarcodeLengthAndThemeAreKeptAfterLeavingThePage()
    {
        // Starts on the scanning page with "Winter Concert" already downloaded, so a scan can be
        // made later in the test.
        using var app = Steps.Downloaded("Winter Concert");
        app.Device.Navigate("//MyDevice");
        app.WaitFor(() => app.Route == "//MyDevice");
        var settings = app.ViewModel<MyDeviceViewModel>();
        // The page fills in the user and the sync rate as it loads, so the values below are set
        // only after that load has finished.
        app.WaitFor(() => settings.User != null && settings.SelectedRemoteSyncRate > 0);

        app.Device.Do(() =>
        {
            settings.DeviceFriendlyName = "Gate 5";
            settings.SaveDeviceChangesCommand.Execute(null);
        });
        // The rename is sent to the server: the store's only device carries the new name.
        app.WaitFor(() => app.Store.Devices.Single().Name == "Gate 5");
        app.Device.Do(() =>
        {
            (settings.SelectedRemoteSyncRate, settings.MaxBarcodeCharacters, settings.SelectedApplicationTheme) = (60, 7, ApplicationTheme.Dark);
            settings.SetApplicationTheme(ApplicationTheme.Dark);
        });
        // Leaving the page is what stores the settings, so the checks below wait for the database
        // only after this navigation.
        app.Device.Navigate("//Scan/Scanning");

        app.WaitFor(() => app.Database().UserConfigurations.Single() is { RemoteSyncRate: 60, ApplicationTheme: ApplicationTheme.Dark } && app.Database().Devices.Single().Name == "Gate 5");
        // The chosen theme is applied to the application's UserAppTheme, which is read on the main
        // thread.
        Assert.Equal(AppTheme.Dark, app.Device.Main.Invoke(() => Application.Current!.UserAppTheme));

        // A longer read is cut to the maximum barcode length before it is scanned.
        app.Device.Scan("7000001-X");
        // With the maximum set to 7 above, the 9-character read "7000001-X" is cut to its first 7
        // characters, "7000001", which then scans as a success.
        app.WaitFor(() => app.Database().Scans.Any(s => s.BarcodeMatched == "7000001" && s.ScanResultType == "success"));
    }

    [Fact]
    public void ChosenLanguageIsSavedAndSetsTheCulture()
    {
        using var app = RunningApp.SignedIn();
        app.Device.Navigate("//MyDevice");
        app.WaitFor(() => app.Route == "//MyDevice");
        var settings = app.ViewModel<MyDeviceViewModel>();
        app.WaitFor(() => settings.User != null);

        app.Device.Do(() => settings.ChangeLanguageCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/LanguageSelection"));
        var languages = app.ViewModel<LanguageSelectorViewModel>();
        // Selecting the "da-DK" entry saves its code and returns the app to the settings page.
        app.Device.Do(() => languages.SelectLanguageCommand.Execute(languages.Languages.Single(l => l.Code == "da-DK")));

        try
        {
            app.WaitFor(() => app.Route == "//MyDevice" && app.Database().UserConfigurations.Single().LanguageCode == "da-DK");
            Assert.Equal("da-DK", app.Device.Main.Invoke(() => CultureInfo.CurrentUICulture.Name));
            // In the Danish culture the decimal separator is a comma, so 12.5 formats as "12,50"
            // with two decimals.
            Assert.Equal("12,50", app.Device.Main.Invoke(() => app.Get<ILanguageService>().FormatCurrency(12.5, null!)));
        }
        finally
        {
            // The culture is the process's; the other tests run in English.
            app.Get<ILanguageService>().SetLocale("en-GB");
        }
    }
}
