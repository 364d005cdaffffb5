/*
 * Registers or unregisters the user with this device by identifier, platform and OS version, and
 * saves the device's push notification settings.
 */
using FluentResults;
using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.Core.Services.Interfaces
{
    public interface IDeviceRegistrationService
    {
        Task<bool> RegisterUserWithDevice(string deviceIndentifier, bool clearDeviceName, DevicePlatformType devicePlatform, string osVersion);
        Task UnregisterUserWithDevice();
        Task<Result> SaveDevicePushNotificationSettings(DevicePushSettingDto dto, CancellationToken cancellationToken = default);
    }
}
