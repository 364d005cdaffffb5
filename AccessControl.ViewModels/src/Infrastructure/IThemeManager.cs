/*
 * Applies a given application theme to the running app.
 */
using AccessControl.Data.Model;

namespace AccessControl.ViewModels.Infrastructure;

public interface IThemeManager
{
    void SetApplicationTheme(ApplicationTheme applicationTheme);
}
