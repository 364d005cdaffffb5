using AccessControl.Maui.Infrastructure;
using AccessControl.Maui.UI.Converters;

namespace AccessControl.Maui.Extensions;

/// <summary>
/// {resx:Localize Key, Section=...}: binds to the text of Key in Section, through the app's
/// TranslationBinder, so a language change refreshes it on screen.
/// </summary>
[ContentProperty(nameof(Key))]
[AcceptEmptyServiceProvider]
public class LocalizeExtension : IMarkupExtension<BindingBase>
{
    public string Key { get; set; }

    public string Section { get; set; }

    public BindingBase ProvideValue(IServiceProvider serviceProvider)
        => new Binding($"[{Key}]", BindingMode.OneWay, new LocalizationConverter { Section = Section }, source: ServiceProvider.GetService<TranslationBinder>());

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
