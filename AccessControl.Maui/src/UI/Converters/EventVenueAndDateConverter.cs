using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Combines a venue name and event date into a single formatted string.
    /// </summary>
    public class EventVenueAndDateConverter : IMultiValueConverter
    {
        /// <summary>
        /// Combines a venue name and event date into a single formatted string.
        /// </summary>
        /// <param name="values">An array of two objects: the venue name as a string and the event date as a nullable DateTime.</param>
        /// <param name="targetType">The target type to convert to. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <returns>
        /// A formatted string with the venue name, date, and time. If the values are incomplete, an empty string is returned.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Formatting needs exactly two values: a string first, then a DateTime second.
            // Anything else gives an empty string.
            if (values != null && values.Length == 2 && values[0] is string && (values[1] as DateTime?).HasValue)
            {
                var venueName = values[0];
                // Date and time use the current thread culture, not the culture parameter. For
                // example, they might format as "Hall, 01/02/2025, 19:30".
                var date = (DateTime)values[1];
                return $"{venueName}, {date.ToShortDateString()}, {date.ToShortTimeString()}";
            }
            return string.Empty;
        }

        /// <summary>
        /// Converts a combined venue and date string back into its components.
        /// </summary>
        /// <remarks>
        /// This method is unused and its a requirement of the IMultiValueConverter interface implementation.
        /// </remarks>
        /// <param name="value">The value to convert back. Should be the result of the Convert method.</param>
        /// <param name="targetTypes">An array of types that specifies the expected type of each component of the returned array.</param>
        /// <param name="parameter">An optional parameter for conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
