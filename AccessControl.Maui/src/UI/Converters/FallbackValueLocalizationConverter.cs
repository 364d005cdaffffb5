using AccessControl.Maui.Extensions;
using ServiceProvider = AccessControl.Maui.Extensions.ServiceProvider;
using AccessControl.Maui.Infrastructure;
using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts a null or whitespace value into a localized fallback string.
    /// </summary>
    /// <remarks>
    /// Use this converter when a value may be missing and the UI should display a translated placeholder instead of an empty string.
    /// </remarks>
    public class FallbackValueLocalizationConverter : IValueConverter
    {
        /// <summary>
        /// Resolved once, in the constructor, through the static service locator.
        /// </summary>
        protected readonly ITranslatorService _translatorService;

        /// <summary>
        /// Gets or sets the translation key used when the source value is null or whitespace.
        /// </summary>
        public string FallbackValueKey { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the translation section used when resolving the fallback value.
        /// </summary>
        public string FallbackValueSection { get; set; } = string.Empty;

        /// <summary>
        /// Initializes a new instance of the FallbackValueLocalizationConverter class and resolves the translation service.
        /// </summary>
        /// <exception cref="Exception">The translation service cannot be resolved from the service provider.</exception>
        public FallbackValueLocalizationConverter()
        {
            // Creating the converter fails if the translator service is not registered.
            _translatorService = ServiceProvider.GetService<ITranslatorService>() ?? throw new Exception(nameof(_translatorService));
        }

        /// <summary>
        /// Converts a value into its string representation or a localized fallback value.
        /// </summary>
        /// <param name="value">The value to convert. A null or whitespace result triggers the fallback lookup.</param>
        /// <param name="targetType">The target type of the conversion. This parameter is unused.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused because the translation service resolves the current culture internally.</param>
        /// <returns>
        /// The original value as text, or a localized fallback value when the source value is null or whitespace.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string? text = value?.ToString();
            // Null, empty and whitespace-only text all trigger the fallback.
            if (string.IsNullOrWhiteSpace(text))
            {
                // When no key is configured, the result is an empty string and the translator is
                // not called.
                if (string.IsNullOrEmpty(FallbackValueKey))
                {
                    return string.Empty;
                }

                return _translatorService.GetTranslation(FallbackValueKey, FallbackValueSection);
            }

            // Non-blank text is returned as is, without trimming or translation.
            return text;
        }

        /// <summary>
        /// Converts a value back to its original representation.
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
