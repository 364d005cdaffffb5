using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts multiple customer name components into a single formatted string for display.
    /// </summary>
    public class CustomerNameConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shown when neither the first name nor the last name is present.
        /// </summary>
        private const string _emptyCharacter = "-";
        /// <summary>
        /// Converts customer name components into a formatted string for display.
        /// </summary>
        /// <remarks>This method is useful for binding customer name components in user interfaces, ensuring consistent
        /// formatting. The concatenated result only includes non-empty components, which improves readability.</remarks>
        /// <param name="values">An array of objects containing customer name components: either first and last name, or a leading
        /// name component followed by first and last name.</param>
        /// <param name="targetType">The target type of the value produced by the converter. This method is only compatible with string
        /// target types.</param>
        /// <param name="parameter">An optional parameter for the conversion. Not used in this implementation.</param>
        /// <param name="culture">The culture used for formatting. Not used in this implementation.</param>
        /// <returns>
        /// A formatted string containing the name components of the customer. If the first and last name are
        /// null or whitespace, it defaults to "-".
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || !targetType.IsAssignableFrom(typeof(string)))
            {
                return _emptyCharacter;
            }

            string middleName = string.Empty;
            string firstName;
            string lastName;

            // With two values the order is first name, then last name. With three or more, a
            // leading component comes first and anything after the third value is ignored.
            if (values.Length == 2)
            {
                firstName = (string)values[0] ?? string.Empty;
                lastName = (string)values[1] ?? string.Empty;
            }
            else if (values.Length >= 3)
            {
                // There is no null fallback here. The IsNullOrWhiteSpace checks below treat null
                // the same as empty.
                middleName = (string)values[0];
                firstName = (string)values[1] ?? string.Empty;
                lastName = (string)values[2] ?? string.Empty;
            }
            else
            {
                // With one value, that value is returned as is. With an empty array, indexing
                // throws.
                return (string)values[0];
            }

            // This branch handles the case where either the first name or the last name is
            // missing.
            if ((string.IsNullOrWhiteSpace(lastName)) || (string.IsNullOrWhiteSpace(firstName)))
            {
                if (string.IsNullOrWhiteSpace(lastName) && string.IsNullOrWhiteSpace(firstName) == true)
                {
                    return _emptyCharacter;
                }
                else if (string.IsNullOrWhiteSpace(lastName))
                {
                    // The leading component is dropped when only the first name is present.
                    return firstName;
                }
                else if (string.IsNullOrWhiteSpace(firstName))
                {
                    if (string.IsNullOrWhiteSpace(middleName))
                    {
                        return lastName;
                    }
                    else
                    {
                        // For example, "Dr" with first name missing and last name "Smith" gives
                        // "Dr Smith".
                        return middleName + " " + lastName;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(middleName))
            {
                // For example, "Jane" and "Smith" give "Smith, Jane".
                return $"{lastName}, {firstName}";
            }
            else
            {
                // For example, "Dr", "Jane" and "Smith" give "Dr Smith, Jane".
                return $"{middleName} {lastName}, {firstName}";
            }
        }

        /// <summary>
        /// Converts a formatted customer name back into its components.
        /// </summary>
        /// <remarks>
        /// This method is unused and its a requirement of the IMultiValueConverter interface implementation.
        /// </remarks>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetTypes">An array of types that specifies the expected type for each component.</param>
        /// <param name="parameter">An optional parameter for conversion. Not used in this method.</param>
        /// <param name="culture">The culture information for conversion. Not used in this method.</param>
        /// <returns>
        /// This method is not implemented. Calling this will result in a NotImplementedException.
        /// </returns>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
