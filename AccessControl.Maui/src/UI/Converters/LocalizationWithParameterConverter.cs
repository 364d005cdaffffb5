using AccessControl.Maui.Extensions;
using AccessControl.Maui.Infrastructure;
using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts a binding value into a localized string using a specified key and optional parameterized translation.
    /// </summary>
    public class LocalizationWithParameterConverter : LocalizationConverter
    {
        /// <summary>
        /// Gets or sets the key used to resolve the localized value.
        /// </summary>
        public string Key { get; set; } = string.Empty;

        /// <summary>
        /// Converts a value into a localized string using the configured key and optional string formatting parameter.
        /// </summary>
        /// <param name="value">The value to use in the translation. Formatting parameters in the resolved string will have the .ToString() call made </param>
        /// <param name="targetType">The target type of the conversion. This parameter is unused.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused because the translation service resolves the current culture internally.</param>
        /// <returns>
        /// A localized string for the configured key and the provided parameter when available. Returns an empty string when no translation can be resolved.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Key is fixed and the bound value is passed as a format argument. A null value
            // is passed as an empty string.
            return _translatorService.GetTranslation(Key, Section, value?.ToString() ?? string.Empty);
        }
    }
}
