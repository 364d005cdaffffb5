using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts a nullable DateTime value into a formatted string.
    /// </summary>
    public class NullableDateTimeConverter : IValueConverter
    {
        /// <summary>
        /// Converts a nullable DateTime value to a formatted string representation.
        /// </summary>
        /// <param name="value">The nullable DateTime to convert.</param>
        /// <param name="targetType">The target type for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <returns>
        /// A formatted string with the date and time, or "Not synced yet" if the value is null.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a DateTime or null.
            DateTime? date = (DateTime?)value;
            if (date.HasValue)
            {
                // Formatting uses the current thread culture, not the culture parameter.
                return date.Value.ToShortDateString() + ", " + date.Value.ToShortTimeString();
            }

            // This text is fixed and is not looked up through the translator.
            return "Not synced yet";
        }

        /// <summary>
        /// Converts a formatted date-time string back to a nullable DateTime value.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The target type for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
