using AccessControl.ViewModels.Infrastructure;
using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts online/offline status to images.
    /// </summary>
    public class OnlineStatusConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the icon displayed when the device is connected to WiFi.
        /// </summary>
        public string WiFiIcon { get; set; }
        /// <summary>
        /// Gets or sets the icon displayed when the device is connected using 4G.
        /// </summary>
        public string FourGIcon { get; set; }
        /// <summary>
        /// Gets or sets the icon displayed when the device has no network connection.
        /// </summary>
        public string NoWiFiIcon { get; set; }
        /// <summary>
        /// Converts an online/offline status value to a resource string indicating the current connectivity state.
        /// </summary>
        /// <param name="value">The connectivity status to convert. Must be a value of ConnectivityType.</param>
        /// <param name="targetType">The type to which the value is being converted. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <returns>
        /// A string representing the connectivity status: returns the image name of the Wi-Fi connection, 4G connection or no connection status.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws on null or on any value that is not a ConnectivityType.
            ConnectivityType connectivityType = (ConnectivityType)value;

            // Every type other than Wifi and Cellular, including Ethernet and None, shows
            // NoWiFiIcon.
            return connectivityType switch
            {
                ConnectivityType.Wifi => WiFiIcon,
                ConnectivityType.Cellular => FourGIcon,
                _ => NoWiFiIcon,
            };
        }

        /// <summary>
        /// Converts a resource string indicating the current connectivity state back to an online/offline status value.
        /// </summary>
        /// <param name="value">The icon name to convert back.</param>
        /// <param name="targetType">The target type of the conversion. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
