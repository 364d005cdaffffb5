using AccessControl.Maui.Extensions;
using ServiceProvider = AccessControl.Maui.Extensions.ServiceProvider;
using AccessControl.Maui.Infrastructure;
using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts a binding value into a localized string using the configured translation section.
    /// </summary>
    /// <remarks>This converter can be used to convert a value into a translated string for the current culture.</remarks>
    public class LocalizationConverter : IValueConverter
    {
        /// <summary>
        /// Resolved once per instance, in the constructor, and shared with
        /// LocalizationWithParameterConverter.
        /// </summary>
        protected readonly ITranslatorService _translatorService;

        /// <summary>
        /// Gets or sets the translation section used when resolving localized values.
        /// </summary>
        public string Section { get; set; } = string.Empty;

        /// <summary>
        /// Initializes a new instance of the LocalizationConverter class and resolves the translation service.
        /// </summary>
        /// <exception cref="Exception">The translation service cannot be resolved from the service provider.</exception>
        public LocalizationConverter()
        {
            // The static service locator is used because XAML creates converters through a
            // parameterless constructor. Creating the converter fails if the service is not
            // registered.
            _translatorService = ServiceProvider.GetService<ITranslatorService>() ?? throw new Exception(nameof(_translatorService));
        }

        /// <summary>
        /// Converts a value into a localized string using the current translation service.
        /// </summary>
        /// <param name="value">The value to use as the translation key. Can be +null+.</param>
        /// <param name="targetType">The target type of the conversion. This parameter is unused.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused because the translation service resolves the current culture internally.</param>
        /// <returns>
        /// A localized string for the configured section and the provided value when available. Returns an empty string when no translation can be resolved.
        /// </returns>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null short-circuits to an empty string without calling the translator.
            if (value == null)
            {
                return string.Empty;
            }

            // The value's ToString() output is used as the key, so an enum value looks up its
            // member name within Section.
            return _translatorService.GetTranslation(value.ToString(), Section);
        }

        /// <summary>
        /// Converts a localized value back to its source representation.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">An optional parameter for the conversion.</param>
        /// <param name="culture">The culture information used for the conversion.</param>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
