/*
 * Reports the running app's current version as a string.
 */
namespace AccessControl.Maui.Infrastructure;
public interface IAppVersionProvider
{
    string GetCurrentAppVersion();
}
