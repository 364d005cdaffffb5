using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts online/offline status to colours.
    /// </summary>
    public class OnlineColourConverter : IValueConverter
    {
        /// <summary>
        /// Represents the HTML color code used to indicate an offline state in the user interface.
        /// </summary>
        private const string OFFLINE = "#f03d3e";
        /// <summary>
        /// Represents the HTML color code used to indicate an online status in the user interface.
        /// </summary>
        private const string ONLINE = "#0c9a9a";
        /// <summary>
        /// Converts a boolean value to a corresponding color representing online status.
        /// True will return a that represents an online color (green), False will return a that represents an offline color (red).
        /// </summary>
        /// <param name="value">The value to convert. Must be a boolean value indicating online status.</param>
        /// <param name="targetType">The target type of the conversion. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <returns>
        /// A Color object representing the online state; green if online otherwise red
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast throws on null or on any value that is not a bool.
            if ((bool)value)
            {
                // The same code is used as GOOD in StatusColourConverter.
                return Color.FromArgb(ONLINE);
            }
            else
            {
                return Color.FromArgb(OFFLINE);
            }
        }

        /// <summary>
        /// Converts a colour code back to a boolean value representing online status.
        /// </summary>
        /// <param name="value">The value to convert back. Should be a string.</param>
        /// <param name="targetType">The type of the target value.</param>
        /// <param name="parameter">An optional parameter for conversion.</param>
        /// <param name="culture">The culture information for the conversion.</param>
        /// <returns>
        /// True if the value is ONLINE colour; otherwise, false.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The comparison is ordinal with the lowercase hex string. A Color value or a
            // differently formatted code gives false.
            if ((string)value == ONLINE)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
