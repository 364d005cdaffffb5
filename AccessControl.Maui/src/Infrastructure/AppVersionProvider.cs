/*
 * Builds a version label from the executing assembly's version and the name returned by
 * MauiProgram.GetEnvironment.
 */
using System.Reflection;

namespace AccessControl.Maui.Infrastructure
{
    public class AppVersionProvider : IAppVersionProvider
    {
        public string GetCurrentAppVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var environment = AccessControl.Maui.MauiProgram.GetEnvironment();

            // Production is shown as "Live"; any other environment name is shown as returned,
            // followed by the version.
            return environment switch
            {
                "Production" => $"Live v{version}",
                _ => $"{environment} v{version}"
            };
        }
    }
}
