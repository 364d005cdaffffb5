using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts a boolean value to its logical inverse.
    /// </summary>
    /// <remarks>This converter can be used to invert the value of a Boolean property for binding purposes. It
    /// converts Boolean values to their logical inverse.</remarks>
    public class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Converts a boolean value to its logical inverse.
        /// </summary>
        /// <param name="value">The boolean value to convert.</param>
        /// <param name="targetType">The target type for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <returns>The logical inverse of the provided boolean value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws on null or on any value that is not a bool. The same applies in
            // ConvertBack.
            return !(bool)value;
        }

        /// <summary>
        /// Converts an inverted boolean value back to its original boolean value.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The type of the target value. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <returns>The logical inverse of the provided boolean value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inverting is its own inverse, so two-way bindings round-trip.
            return !(bool)value;
        }
    }
}
