/*
 * Looks up a translation by key and section, optional parameter.
 */
namespace AccessControl.Maui.Infrastructure;
public interface ITranslatorService
{
    public object GetTranslation(string key, string section, string parameter = null);
}
