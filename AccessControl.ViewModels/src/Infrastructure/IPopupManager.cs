/*
 * Alerts, yes/no decisions and a loading indicator that PageViewModel ends by disposing the
 * returned DisposeObject in using blocks.
 */
using AccessControl.Core.Providers;

namespace AccessControl.ViewModels.Infrastructure;

public interface IPopupManager
{
    Task AlertAsync(string title, string text);
    Task<bool> DecideAsync(string title, string text);
    DisposeObject Loading();
}
