/*
 * Runs the post-login sequence when a UserLoggedIn notification arrives. If a different user logs
 * in, it first wipes the previous user's events, area configuration and scan selections. It then
 * stores the new user's settings and partner sites, registers the user with this device and
 * applies the configured locale. Next it reloads the report and scan contexts, restarts sync when
 * events are already downloaded, and finally publishes UserLoginCompleted. Steps are awaited one
 * after another, so an exception in any step stops the rest and no completion notification is
 * sent.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Models;
using AccessControl.ViewModels.Context;
using AccessControl.ViewModels.Notifications.Auth;
using AccessControl.ViewModels.Reports.Context;
using AccessControl.ViewModels.Sync;
using MediatR;
using Polly;

namespace AccessControl.Maui.NotificationHandlers
{
    public class PostLoginHandler : INotificationHandler<UserLoggedIn>
    {
        private readonly IUserConfigurationService _userConfigurationService;
        private readonly ILanguageService _languageService;
        private readonly ISyncScheduler _syncScheduler;
        private readonly IReportContext _reportContext;
        private readonly IPromoterService _promoterService;
        private readonly IScanContext _scanContext;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IDeviceInfoProvider _deviceIdProvider;
        private readonly IDeviceRegistrationService _deviceUpdateService;
        private readonly IEventManagementService _eventManagementService;
        private readonly IEventRemovalService _eventRemovalService;
        private readonly IMediator _mediator;

        /// <summary>
        /// Every dependency is required, and a null argument throws ArgumentNullException naming
        /// that parameter.
        /// </summary>
        public PostLoginHandler(
            IUserConfigurationService userConfigurationService,
            ILanguageService languageService,
            ISyncScheduler syncScheduler,
            IReportContext reportContext,
            IScanContext scanContext,
            IPromoterService promoterService,
            IAppSettingsService appSettingsService,
            IDeviceInfoProvider deviceIdProvider,
            IDeviceRegistrationService deviceUpdateService,
            IEventManagementService eventManagementService,
            IEventRemovalService eventRemovalService,
            IMediator mediator)
        {
            _userConfigurationService = userConfigurationService ?? throw new ArgumentNullException(nameof(userConfigurationService));
            _languageService = languageService ?? throw new ArgumentNullException(nameof(languageService));
            _syncScheduler = syncScheduler ?? throw new ArgumentNullException(nameof(syncScheduler));
            _reportContext = reportContext ?? throw new ArgumentNullException(nameof(reportContext));
            _promoterService = promoterService ?? throw new ArgumentNullException(nameof(promoterService));
            _scanContext = scanContext ?? throw new ArgumentNullException(nameof(scanContext));
            _appSettingsService = appSettingsService ?? throw new ArgumentNullException(nameof(appSettingsService));
            _deviceIdProvider = deviceIdProvider ?? throw new ArgumentNullException(nameof(deviceIdProvider));
            _deviceUpdateService = deviceUpdateService ?? throw new ArgumentNullException(nameof(deviceUpdateService));
            _eventManagementService = eventManagementService ?? throw new ArgumentNullException(nameof(eventManagementService));
            _eventRemovalService = eventRemovalService ?? throw new ArgumentNullException(nameof(eventRemovalService));
            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));

        }

        public async Task Handle(UserLoggedIn notification, CancellationToken cancellationToken)
        {
            // Runs before the new user's settings are added, so it compares against whatever user
            // was stored before this login; its result is the new-user flag passed to device
            // registration.
            var isNewUser = await ClearDatabaseForNewUserIfAny(notification?.User?.Id, cancellationToken);

            await _appSettingsService.AddUserSettingsAsync(notification.User, cancellationToken);


            // get partner sites
            var partnerSitesResponse = await _promoterService.GetPartnerSitesForUserAsync(cancellationToken);
            // On a failed response the previously stored partner sites are left untouched and
            // login continues.
            if (partnerSitesResponse.IsSuccess)
            {
                var partnerSites = partnerSitesResponse.Value.PartnerSites?
                    .Select(w => new PartnerSite { Id = w.Id.Value, Name = w.Name })
                    .ToList();

                // A missing list is stored as an empty one, so the attach call gets a non-null
                // list whenever the response succeeds.
                if (partnerSites == null)
                    partnerSites = new List<PartnerSite>();

                await _appSettingsService.AttachPartnerSitesAsync(partnerSites, cancellationToken);
            }

            // Sends the device identifier, platform and OS version together with the new-user flag
            // from the cleanup step.
            await _deviceUpdateService.RegisterUserWithDevice(_deviceIdProvider.GetDeviceIdentifier(), isNewUser, _deviceIdProvider.GetDevicePlatform(), _deviceIdProvider.GetDeviceOSVersion());

            var deviceId = (await _userConfigurationService.GetUserConfigurationAsync(notification.User.Id, cancellationToken)).AssignedDeviceId;

            // Records a breadcrumb that ties the hardware identifier to the device id assigned in
            // the user's configuration after registration.
            NewRelic.MAUI.Plugin.CrossNewRelic.Current.RecordBreadcrumb(
                "RegisterUserWithDevice",
                new Dictionary<string, object>
                {
                    { "DeviceIdentifier", _deviceIdProvider.GetDeviceIdentifier() },
                    { "DeviceId", deviceId },
                    { "UserId", notification.User.Id }
                });

            var configuration = await _userConfigurationService.GetUserConfigurationAsync(notification.User.Id, cancellationToken);


            // Falls back to the default language's code when the configuration has no language
            // set.
            _languageService.SetLocale(configuration.LanguageCode ?? _languageService.GetDefaultLanguage().Code);

            await _reportContext.ReloadAsync();

            await _scanContext.ReloadAsync();


            // The sync scheduler is restarted only when events exist locally.
            if (await _eventManagementService.HasDownloadedEvents(cancellationToken))
            {
                _syncScheduler.Restart();
            }

            // Published last, so handlers of UserLoginCompleted run after settings, locale and
            // both contexts are in place.
            await _mediator.Publish(new UserLoginCompleted(), cancellationToken);
        }

        /// <summary>
        /// Returns true only when a user is already stored and its id differs from newUserId. For
        /// example, stored 7 and new 9 clears the data and returns true, stored 7 and new 7 returns
        /// false, and no stored user returns false. A null newUserId with a stored user counts as
        /// different.
        /// </summary>
        private async Task<bool> ClearDatabaseForNewUserIfAny(int? newUserId, CancellationToken cancellationToken)
        {
            UserSetting currentUser = await _appSettingsService.GetUserSettingsAsync(cancellationToken);

            if (currentUser != null && newUserId != currentUser.Id)
            {
                // clearing settings no need some are required like language
                await _userConfigurationService.UpdateUserConfigurationAsync(currentUser.Id,
                    config =>
                    {
                        // Only scan mode, area and entrance selection are reset on the previous
                        // user's configuration; other values such as language are kept.
                        config.ScanMode = null;
                        config.SelectedAreaId = null;
                        config.SelectedEntranceId = null;
                    },
                    cancellationToken);


                // Events and the area configuration are both removed, so the next user starts
                // without the previous user's event data.
                await _eventRemovalService.ClearAllEventsAsync(cancellationToken);
                await _eventRemovalService.ClearAreaConfigurationAsync(cancellationToken);

                return true;
            }

            return false;
        }

    }
}
