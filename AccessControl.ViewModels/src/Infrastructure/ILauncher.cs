/*
 * Opens a URI given as a string; LoginViewModel uses it for the password reset page.
 */
namespace AccessControl.ViewModels.Infrastructure;

public interface ILauncher
{
    Task OpenAsync(string uri);
}
