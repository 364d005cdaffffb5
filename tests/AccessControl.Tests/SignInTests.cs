using AccessControl.Maui;
using AccessControl.ViewModels.Auth;
using AccessControl.ViewModels.MyDevice;
using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.Tests;

/// <summary>Sign in and out, the saved session, system status, the version check and logging.</summary>
public class SignInTests
{
    [Fact]
    public void SignInRegistersTheDeviceAndOpensTheDownloadSelection()
    {
        using var app = RunningApp.Start();
        // A fresh device with no saved session opens on the login page.
        Assert.Equal("//Login", app.Route);

        app.Device.Tap("Sign In");

        app.WaitFor(() => app.Route == "//DownloadItemSelection");
        var device = Assert.Single(app.Store.Devices);
        Assert.Equal(42, device.UserId);
        Assert.Equal("Sam Steward", app.Get<IAuthContext>().LoggedInUser!.Name);
    }

    [Fact]
    public void RefusedSignInShowsTheErrorAndStaysOnLogin()
    {
        using var app = RunningApp.Start();
        app.SignIn.Options.Refuse = true;

        app.Device.Tap("Sign In");

        app.WaitFor(() => app.Device.Alerts.Count > 0);
        Assert.Equal("//Login", app.Route);
        Assert.False(app.Get<IAuthContext>().IsLoggedIn);
    }

    [Fact]
    public void ResetPasswordOpensTheConfiguredPage()
    {
        using var app = RunningApp.Start();

        app.Device.Tap("Reset Password");

        Assert.Contains(app.Device.Essentials.Launcher.Opened, u => u.AbsoluteUri == "http://127.0.0.1:5080/account/reset-password");
    }

    [Fact]
    public void SystemStatusShowsTheDeviceFiguresAndGoesBackToLogin()
    {
        using var app = RunningApp.Start();

        app.Device.Do(() => app.ViewModel<LoginViewModel>().SystemStatusCommand.Execute(null));
        app.WaitFor(() => app.Route == "//SystemStatus");
        // Reached before sign-in, so it offers no flyout, as the login page does not.
        Assert.DoesNotContain("FLYOUT:", app.Screen());
        var status = app.ViewModel<SystemStatusViewModel>();
        // The view model fills in connectivity and ping time asynchronously, so the test waits for
        // both before reading the battery figure.
        app.WaitFor(() => status.InternetConnection && status.PingTime != null);
        Assert.Equal(80, status.Battery.ChargeLevel);

        app.Device.Do(() => status.GoToLoginPageCommand.Execute(null));
        app.WaitFor(() => app.Route == "//Login");
    }

    [Fact]
    public void SignOutWarnsOfUnsyncedScansUnregistersTheDeviceAndClearsTheTokens()
    {
        using var app = RunningApp.SignedIn();

        app.Device.Tap("Sign Out");
        // Exactly one alert, the unsynced-scans warning, must appear, and answering "Yes" goes
        // ahead with the sign-out.
        app.WaitFor(() => app.Device.Alerts.Count == 1);
        app.Device.Answer("Yes");

        app.WaitFor(() => app.Route == "//Login");
        // A UserId of 0 on the server's device record means it is no longer registered to a user.
        app.WaitFor(() => app.Store.Devices.Single().UserId == 0);
        app.WaitFor(() => !app.Get<IAuthContext>().IsLoggedIn);
        // The stored token is cleared to an empty string, and the settings row is kept.
        Assert.Equal("", app.Database().UserSettings.Single().Token);
    }

    [Fact]
    public void SavedSessionSignsInAgainAtStartOnlineAndOffline()
    {
        using var app = RunningApp.SignedIn();

        app.Restart();
        app.WaitFor(() => app.Route == "//DownloadItemSelection");

        // With connectivity off, the restart must still restore the session from the stored token.
        app.Device.Essentials.Connectivity.Online = false;
        app.Restart();
        app.WaitFor(() => app.Route == "//DownloadItemSelection");
        Assert.True(app.Get<IAuthContext>().IsLoggedIn);
    }

    [Fact]
    public void AnOutdatedAppShowsTheAlertAndOpensTheInstaller()
    {
        // Raising the seed's minimum Android version to "2.0" makes the version check flag this
        // app as outdated at start.
        using var app = RunningApp.Start(seed => seed.AndroidVersion.MinimumVersion = "2.0");

        app.WaitFor(() => app.Device.Alerts.Count > 0);
        app.Device.Answer("Ok");

        app.WaitFor(() => app.Device.Essentials.Launcher.Opened.Any(u => u.AbsoluteUri == "http://127.0.0.1:5080/install/android"));
    }

    [Fact]
    public void LogsReachTheServerInBatches()
    {
        using var app = RunningApp.SignedIn();

        // Log batches must arrive both with and without authentication, and none may carry
        // "[Debug]" lines.
        app.WaitFor(() => app.Store.Logs.Any(l => l.Authenticated) && app.Store.Logs.Any(l => !l.Authenticated));
        Assert.All(app.Store.Logs.SelectMany(l => l.Logs.Logs), line => Assert.DoesNotContain("[Debug]", line));
    }

    [Fact]
    public void ExpiredTokenIsRefreshedAndARefusedRefreshSignsOut()
    {
        using var app = RunningApp.SignedIn();
        var firstToken = app.Database().UserSettings.Single().Token;

        app.SignIn.ExpireAccessTokens();
        // The call is made with an expired access token and still succeeds, so the client
        // refreshed it, which also changes the stored token.
        var sites = app.Get<IAccessControlApiClient>().GetPartnerSitesAsync().GetAwaiter().GetResult();

        Assert.Equal(2, sites.PartnerSites.Count);
        app.WaitFor(() => app.Database().UserSettings.Single().Token != firstToken);

        app.SignIn.ExpireAccessTokens();
        app.SignIn.RevokeRefreshTokens();
        app.SignIn.Options.Refuse = true;
        // With the refresh token revoked and sign-in refused, the call fails and the app falls
        // back to the login page.
        Assert.ThrowsAny<Exception>(() => app.Get<IAccessControlApiClient>().GetPartnerSitesAsync().GetAwaiter().GetResult());

        app.WaitFor(() => app.Route == "//Login");
    }
}
