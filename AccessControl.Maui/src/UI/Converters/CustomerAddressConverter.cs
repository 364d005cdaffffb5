using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts multiple address components into a single, combined string value for use in bindings.
    /// This ensures that the resulting string is correctly formatted for display or further processing.
    /// </summary>
    public class CustomerAddressConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shown when there is nothing usable to display.
        /// </summary>
        private const string _emptyCharacter = "-";
        /// <summary>
        /// Converts multiple string values into a single string, skipping empty or whitespace components.
        /// </summary>
        /// <param name="values">An array of objects to convert, where each object represents a string component of the address. The
        /// method expects all elements to be of string type.</param>
        /// <param name="targetType">The desired type of the conversion result. Should be assignable from string.</param>
        /// <param name="parameter">An optional parameter for conversion. Not used in the current implementation.</param>
        /// <param name="culture">The culture information used during conversion. Not used in the current implementation.</param>
        /// <returns>
        /// A string that combines the provided components, separated by new lines, or "-" if values is null, cannot be
        /// converted to the target type or the components are empty.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns "-" when the binding target cannot take a string, as well as when there are
            // no values.
            if (values == null || !targetType.IsAssignableFrom(typeof(string)))
            {
                return _emptyCharacter;
            }

            // Cast<string> throws on any element that is not a string. Null elements pass the cast
            // and are then dropped by the whitespace filter.
            List<string> whitespaceOrEmptyCheck = values.Cast<string>().Where(w => !string.IsNullOrWhiteSpace(w)).ToList();

            // Components are joined one per line. For example, "1 High St", null and "Town" give
            // two lines: "1 High St" and "Town".
            return whitespaceOrEmptyCheck.Any() ? string.Join(Environment.NewLine, whitespaceOrEmptyCheck) : _emptyCharacter;
        }

        /// <summary>
        /// Converts a combined address string back into its components.
        /// </summary>
        /// <remarks>
        /// This method is unused and its a requirement of the IMultiValueConverter interface implementation.
        /// </remarks>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetTypes">An array of types that specifies the expected types of each converted value.</param>
        /// <param name="parameter">An optional parameter for conversion. Not used in this method.</param>
        /// <param name="culture">The culture information to use when converting values. Not used in this method.</param>
        /// <returns>
        /// This method is currently not implemented. Calling this will result in a NotImplementedException.
        /// </returns>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
