using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts enum values to boolean values for data binding.
    /// </summary>
    public class EnumEqualityConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified value to its equality representation for the target type. 
        /// This determines if the given enum in XAML matches the value of the bound enum.
        /// </summary>
        /// <param name="value">The value to convert. Must not be null, and must be an enum value.</param>
        /// <param name="targetType">The type names as represented in XAML</param>
        /// <param name="parameter">An optional parameter for conversion. Ignored.</param>
        /// <param name="culture">The culture information used in the conversion. Ignored.</param>
        /// <returns>
        /// True if the value matches the parameter provided (allows you to select items in a GUI labeled with an enum)
        /// </returns>
        /// <exception cref="InvalidCastException">Thrown if <paramref name="value"/> is null, <paramref name="parameter"/> is null, or if <paramref name="value"/>is not an instance of Enum, or if <paramref name="value"/> and <paramref name="parameter"/> are not the same type.</exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must be the same enum type. An int parameter, or a string parameter from
            // plain XAML, is rejected rather than parsed.
            if (value == null || parameter == null || !(value is Enum) || value.GetType() != parameter.GetType())
            {
                throw new InvalidCastException();
            }

            // Enum.Equals compares the type and the underlying value.
            return value.Equals(parameter);
        }

        /// <summary>
        /// Converts a value back to its original type.
        /// </summary>
        /// <remarks>
        /// This method is unused and its a requirement of the IValueConverter interface implementation.
        /// </remarks>
        /// <param name="value">The value to convert back to its original type.</param>
        /// <param name="targetType">The type to which the value should be converted.</param>
        /// <param name="parameter">An optional parameter used during the conversion process.</param>
        /// <param name="culture">The culture information to use for the conversion.</param>
        /// <returns>
        /// This method is currently unimplemented.
        /// </returns>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
