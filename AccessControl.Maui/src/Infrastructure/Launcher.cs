/*
 * Adapts MAUI's Launcher to the view-model ILauncher interface, so view models can open a URI
 * without depending on MAUI.
 */
using AccessControl.ViewModels.Infrastructure;
using Microsoft.Maui.ApplicationModel;

namespace AccessControl.Maui.Infrastructure
{
    public class Launcher : AccessControl.ViewModels.Infrastructure.ILauncher
    {
        public async Task OpenAsync(string uri)
        {
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(uri);
        }
    }
}
