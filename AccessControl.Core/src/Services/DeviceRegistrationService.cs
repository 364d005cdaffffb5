/*
 * Links the logged-in user to a device on the remote access-control API and mirrors that link
 * locally. Registration calls the API first, and only when it returns a device id does it create
 * the user configuration for that id and store a local Device row. Unregistration reads the
 * configuration's assigned device id, calls the API with it, then clears the local devices. Saving
 * push settings updates the sync rate, can rename the local device, and sends the resulting name
 * and number to the server under the assigned id. Failures in the API and storage steps are logged
 * and become false or a failed result, or are dropped during unregistration, rather than being
 * thrown.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using AccessControl.Resources.Services;
using Error = AccessControl.Resources.Services.Error;
using FluentResults;
using Microsoft.Extensions.Logging;
using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.Core.Services;

public class DeviceRegistrationService(
    IAccessControlApiClient accessControlApiClient,
    AppDbContext appDbContext,
    IUserConfigurationService userConfigurationService,
    IUserProvider userProvider,
    IDeviceService deviceService,
    ILogger<DeviceRegistrationService> logger)
    : IDeviceRegistrationService
{
    private readonly IAccessControlApiClient _accessControlApiClient = accessControlApiClient ?? throw new ArgumentNullException(nameof(accessControlApiClient));
    private readonly IUserConfigurationService _userConfigurationService = userConfigurationService ?? throw new ArgumentNullException(nameof(userConfigurationService));
    private readonly IUserProvider _userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
    private readonly IDeviceService _deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));

    private readonly ILogger<DeviceRegistrationService> _logger = logger ?? throw new ArgumentNullException(nameof(logger));

    public async Task<bool> RegisterUserWithDevice(string deviceIdentifier, bool clearDeviceName, DevicePlatformType devicePlatform, string osVersion)
    {
        // This is read outside the try block, so an exception from the user provider reaches the
        // caller instead of becoming false.
        var userId = _userProvider.LoggedInUser.Id;
        
        try
        {
            var registerResult = await _accessControlApiClient.RegisterUserAsync(new DeviceRegisterDto
            {
                DeviceType = devicePlatform, DeviceIdentifier = deviceIdentifier, SoftwareVersion = osVersion
            });

            // A null response, or a response without an id, counts as an API failure. Only with an
            // id are the configuration and then the local device created, in that order.
            if (registerResult?.Id is not null)
            {
                var serviceUserConfiguration = await _userConfigurationService.SetupUserConfigurationAsync(userId, registerResult.Id.Value);

                // Passing false leaves an already stored device for this user unchanged. Name and
                // number become empty when clearDeviceName is set or the API sent null:
                // clearDeviceName false with name "Lobby" and number null stores "Lobby" and "".
                // The returned Result is discarded, so a failed local save still ends in true.
                _ = await _deviceService.SaveDeviceAsync(new Device
                {
                    Id = registerResult.Id.Value, Name = clearDeviceName || registerResult.Name is null
                                                   ? string.Empty
                                                   : registerResult.Name,
                    DorvoTiaDeviceNo = clearDeviceName || registerResult.DorvotiaDeviceNumber is null
                        ? string.Empty : registerResult.DorvotiaDeviceNumber, UserId = userId
                }, false);
                
                _logger.LogInformation("Registered device for user {userId}", userId);

                return true;
            }
            
            _logger.LogInformation("API error when attempting to register user with id {userId}", userId);

            return false;
        }
        catch (Exception e)
        {
            // This catch covers the API call, the configuration setup and the save alike, so a
            // partly completed registration also returns false.
            _logger.LogError(e, "Exception when attempting to register the user with id {userId}", userId);
            
            return false;
        }
    }
    
    public async Task UnregisterUserWithDevice()
    {
        var userId = _userProvider.LoggedInUser.Id;
        // Without a configuration there is no assigned device id, so nothing is sent or cleared.
        var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(userId);

        if (userConfiguration is not null)
        {
            try
            {
                await _accessControlApiClient.UnregisterUserAsync(userConfiguration.AssignedDeviceId);
                // This runs only after the API call returns; if that call throws, the local
                // devices stay. ClearDeviceAsync removes every stored device, not only this
                // user's, and its Result is not checked.
                await _deviceService.ClearDeviceAsync();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to unregister user with id {userId}", userId);

            }
        }
    }

    public async Task<Result> SaveDevicePushNotificationSettings(DevicePushSettingDto dto, CancellationToken cancellationToken = default)
    {
        try
        {
            // A null dto skips all work and still returns Ok.
            if (dto is not null)
            {
                var user = _userProvider.LoggedInUser;
                
                await _userConfigurationService.UpdateUserConfigurationAsync(
                    user.Id,
                    remoteSyncRate: dto.SyncFrequency ?? null,
                    cancellationToken: cancellationToken);
                
                if (!string.IsNullOrWhiteSpace(dto.DeviceName))
                {
                    // Overriding merges into the user's existing row, and the null number keeps
                    // the stored one, so only the name changes.
                    var savedDeviceResult = await _deviceService.SaveDeviceAsync(new Device
                    {
                        UserId = user.Id,
                        Name = dto.DeviceName,
                        DorvoTiaDeviceNo = null
                    }, true, cancellationToken);
                    
                    var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(user.Id, cancellationToken);
                    
                    // With no configuration the server is never told about the new name, yet the
                    // method still returns Ok.
                    if (userConfiguration is not null)
                    {
                        var updateResult = await _deviceService.UpdateDeviceInfoOnServer(userConfiguration.AssignedDeviceId, savedDeviceResult.Value?.Name, savedDeviceResult.Value?.DorvoTiaDeviceNo, cancellationToken);

                        if (updateResult.IsFailed)
                        {
                            _logger.LogError("Failed to update device info on server for user with id {userId}", user.Id);

                            return Result.Fail(Error.Device_FailedToSavePushSettings);
                        }
                    }
                }
            }
            
            return Result.Ok();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to save device settings from push notification");

            return Result.Fail(Error.Device_FailedToSavePushSettings);
        }
    }
}
