/*
 * Exposes a MAUI INavigation; the container resolves it to the App.
 */
namespace AccessControl.Maui.Infrastructure;

public interface INavigationProvider
{
    INavigation Navigation { get; }
}
