/*
 * Reports the device identifier, platform, OS version and whether NFC can be used.
 */
using DorvoTia.ApiClient.AccessControl;


namespace AccessControl.Core.Providers.Interfaces;

public interface IDeviceInfoProvider
{
    string GetDeviceIdentifier();
    DevicePlatformType GetDevicePlatform();
    string GetDeviceOSVersion();
    bool CanUseNfc();
}
