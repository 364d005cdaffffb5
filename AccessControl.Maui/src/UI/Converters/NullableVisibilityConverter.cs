using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts a nullable value to a visibility boolean.
    /// </summary>
    /// <remarks>
    /// This converter can be used to convert a nullable value into a boolean value.
    /// </remarks>
    public class NullableVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts a nullable value to a visibility boolean.
        /// </summary>
        /// <param name="value">The nullable value to convert.</param>
        /// <param name="targetType">The target type for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <returns>A boolean value indicating whether the nullable value is not null.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only null counts as hidden. An empty string or zero still gives true.
            return value != null;
        }

        /// <summary>
        /// Converts a visibility boolean back to its original value.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The type of the target value. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
