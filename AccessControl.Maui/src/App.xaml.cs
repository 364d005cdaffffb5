/*
 * Hosts the application. The constructor wires up New Relic monitoring, the connectivity listener
 * and the main shell. Start-up restores a saved login, and a version gate can close the app. On
 * start and on every connectivity change, the code fetches the minimum supported version from the
 * access control API. If the installed version is older, it alerts the user, opens the installer
 * link when it is well formed, stops the sync scheduler and quits. Start-up runs this check before
 * logging in a stored user, so an outdated app is told to quit before that login. The class also
 * applies theme choices and exposes the main page's navigation.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.Maui.Infrastructure;
using AccessControl.Resources;
using AccessControl.ViewModels.Auth;
using AccessControl.ViewModels.Context;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Sync;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using NewRelic.MAUI.Plugin;
using DorvoTia.ApiClient.AccessControl;
using System.Reactive;
using Application = Microsoft.Maui.Controls.Application;
using IConnectivity = AccessControl.ViewModels.Infrastructure.IConnectivity;
using ConnectivityChangedEventArgs = AccessControl.ViewModels.Infrastructure.ConnectivityChangedEventArgs;
using Launcher = Microsoft.Maui.ApplicationModel.Launcher;

namespace AccessControl.Maui;

public partial class App : Application, INavigationProvider, IThemeManager
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConnectivity _connectivity;

	public App(IServiceProvider serviceProvider)
	{
		InitializeComponent();

		// Uncaught exceptions are reported to New Relic from here on, before any service is
		// resolved.
		CrossNewRelic.Current.HandleUncaughtException(true);

		_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
		_connectivity = serviceProvider.GetRequiredService<IConnectivity>();
		// Each connectivity change re-runs the version check, so a device that starts offline is
		// still checked once it comes online.
		_connectivity.ConnectivityChanged += async (o, e) => await Connectivity_ConnectivityChanged(o, e);
		// Only Android and iOS start the New Relic agent, and other platforms skip it.
		if (DeviceInfo.Current.Platform == DevicePlatform.Android)
		{
			CrossNewRelic.Current.Start("YOUR_NEWRELIC_ANDROID_APP_TOKEN");
		}
		else if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
		{
			CrossNewRelic.Current.Start("YOUR_NEWRELIC_IOS_APP_TOKEN");
		}

		MainPage = new AppShell(serviceProvider.GetRequiredService<IMediator>(), serviceProvider.GetRequiredService<IScanContext>(), serviceProvider.GetRequiredService<IEventManagementService>());

		CrossNewRelic.Current.TrackShellNavigatedEvents();
		CrossNewRelic.Current.AnalyticsEventEnabled(true);

		CrossNewRelic.Current.NetworkRequestEnabled(true);
		CrossNewRelic.Current.NetworkErrorRequestEnabled(true);
	}

	public INavigation Navigation => MainPage.Navigation;

	protected override async void OnStart()
	{
		base.OnStart();
		await CheckAppVersionAsync(_connectivity.IsOnline);

		IAppSettingsService appSettingsService = _serviceProvider.GetRequiredService<IAppSettingsService>();
		IAuthContext authContext = _serviceProvider.GetRequiredService<IAuthContext>();
		AccessControl.Models.User user = await appSettingsService.GetUserAsync();
		// Only a stored user with valid tokens is logged in automatically, and otherwise no login
		// happens here.
		if (user != null && user.HasValidTokens)
			await authContext.LogUserInAsync(user);
	}

	protected override void OnResume()
	{
		base.OnResume();

		// On resume, whenever the platform theme differs, it replaces the user theme, including
		// one chosen through SetApplicationTheme.
		if (Application.Current.PlatformAppTheme != Application.Current.UserAppTheme)
		{
			Application.Current.UserAppTheme = Current.PlatformAppTheme;
		}
	}

	public void SetApplicationTheme(ApplicationTheme applicationTheme)
	{
		// Any value other than Dark, including undefined ones, maps to Light.
		Application.Current.UserAppTheme = applicationTheme switch
		{
			ApplicationTheme.Light => AppTheme.Light,
			ApplicationTheme.Dark => AppTheme.Dark,
			_ => AppTheme.Light
		};
	}

	private async Task CheckAppVersionAsync(bool isOnline)
	{
		// Offline means no check is made, and the next change to online triggers it.
		if (!isOnline)
			return;
		IAccessControlApiClient accessControlApiClient = _serviceProvider.GetRequiredService<IAccessControlApiClient>();
		// Any failure while fetching the version info, parsing the minimum version or shutting
		// down is swallowed, so the app keeps running.
		try
		{
			VersionInfo minimumAppVersion = await accessControlApiClient.GetAndroidVersionAsync();
			Version minimumVersion = new(minimumAppVersion.MinimumVersion);
			string installerUrl = minimumAppVersion.Url;
			// Example: installed 1.2.0 against a minimum of "1.3" is older, so the app quits.
			// Installed 1.3.0 counts as newer than "1.3", because the unset build part of the
			// parsed version compares as -1.
			if (AppInfo.Version < minimumVersion)
			{
				IPopupManager popupManager = _serviceProvider.GetRequiredService<IPopupManager>();
				await popupManager.AlertAsync(Shared.Error_Title, Shared.Not_Supported_AppVersion);
				if (Uri.IsWellFormedUriString(installerUrl, UriKind.RelativeOrAbsolute))
				{
					await Launcher.Default.TryOpenAsync(installerUrl);
				}
				ISyncScheduler syncScheduler = _serviceProvider.GetRequiredService<ISyncScheduler>();
				await syncScheduler.Stop();
				Application.Current.Quit();
			}
		}
		catch (Exception)
		{
		}
	}

	private async Task Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
	{
		await CheckAppVersionAsync(e.IsOnline);
	}
}
