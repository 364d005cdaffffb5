/*
 * Supplies Android device details: the Secure ANDROID_ID setting as identifier, the MAUI-reported
 * OS version string, a fixed Android platform value and NFC availability.
 */
using AccessControl.Core.Providers.Interfaces;
using Android.App;
using Android.Content;
using Android.Provider;
using Microsoft.Maui.Devices;
using DorvoTia.ApiClient.AccessControl;
using Application = Android.App.Application;

namespace AccessControl.Maui.Platforms.Android;

public class DeviceIdProvider : IDeviceInfoProvider
{
    public string GetDeviceIdentifier()
    {
        return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
    }

    public string GetDeviceOSVersion()
    {
        return DeviceInfo.VersionString;
    }

    public DevicePlatformType GetDevicePlatform()
    {
        return DevicePlatformType.Android;
    }

    public bool CanUseNfc()
    {
        // Returns true unconditionally; no hardware check is made here.
        return true;
    }
}
