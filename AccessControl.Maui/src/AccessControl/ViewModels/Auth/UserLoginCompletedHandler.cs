/*
 * Responds to a completed login in three steps. It reads the logged-in user's configuration,
 * checks whether area configuration exists and checks whether events have been downloaded. It then
 * uses those results to set which pages the application shell shows and to choose the first page
 * to open. The three lookups run one after another, and each is awaited with the same cancellation
 * token. Every shell flag is set before navigation starts. The code relies on the user provider
 * already holding the logged-in user and on the current shell being an AppShell.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.Maui;
using AccessControl.Maui.UI;
using AccessControl.ViewModels.Notifications.Auth;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;

namespace AccessControl.ViewModels.Auth;

public class UserLoginCompletedHandler : INotificationHandler<UserLoginCompleted>
{
	private readonly IUserProvider _userProvider;
	private readonly IUserConfigurationService _userConfigurationService;
	private readonly IAreaConfigurationService _areaConfigurationService;
	private readonly IEventManagementService _eventManagementService;
	private readonly ILogger<UserLoginCompletedHandler> _logger;

	public UserLoginCompletedHandler(IUserProvider userProvider,
		IUserConfigurationService userConfigurationService,
		IAreaConfigurationService areaConfigurationService,
		IEventManagementService eventManagementService,
		ILogger<UserLoginCompletedHandler> logger)
	{
		_userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
		_userConfigurationService = userConfigurationService ?? throw new ArgumentNullException(nameof(userConfigurationService));
		_areaConfigurationService = areaConfigurationService ?? throw new ArgumentNullException(nameof(areaConfigurationService));
		_eventManagementService = eventManagementService ?? throw new ArgumentNullException(nameof(eventManagementService));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}

	public async Task Handle(UserLoginCompleted notification, CancellationToken cancellationToken)
	{
		_logger.LogInformation("Processing {Notification}", notification.GetType().Name);

		// A missing user configuration is allowed, and further down it leaves scan mode unlocked.
		UserConfiguration userSettings = await _userConfigurationService.GetUserConfigurationAsync(_userProvider.LoggedInUser.Id, cancellationToken);
		bool hasAreaConfiguration = await _areaConfigurationService.HasAreaConfigurationAsync(cancellationToken);
		bool hasDownloadedEvents = await _eventManagementService.HasDownloadedEvents(cancellationToken);

		AppShell appShell = Shell.Current as AppShell;
		appShell.EventDependentPages = !hasAreaConfiguration;
		appShell.DownloadDependentPages = hasDownloadedEvents;
		appShell.ShowSettingsPage = true;
		appShell.ScanModeLocked = userSettings?.ScanModeLocked ?? false;
		// The reports page is hidden only for this single hard-coded user id, and every other id
		// sees it.
		if (_userProvider.LoggedInUser.Id == 30453)
			appShell.ShowReportsPage = false;
		else
			appShell.ShowReportsPage = true;
		// Users with downloaded events go straight to scanning, while others are sent to pick what
		// to download first.
		if (hasDownloadedEvents)
			await Shell.Current.GoToAsync(Routes.ToAbsoluteRoute(Routes.Scanning));
		else
			await Shell.Current.GoToAsync(Routes.ToAbsoluteRoute(Routes.DownloadItemSelection));
	}
}
