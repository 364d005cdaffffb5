using System.Globalization;
using Microsoft.Maui.Devices;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converter used in the Order Details page, for scanned orders with a list of attendees.
    /// Bound to the Details Grid RowHeight.
    /// On iOS a fixed row height is returned, because a Grid row with an Auto height is not measured
    /// correctly there; other platforms do not use the fixed height.
    /// </summary>
    public class OrderDetailsPageRowHeightConverter : IValueConverter
    {
        /// <summary>
        /// Converts a row height back to its source value.
        /// </summary>
        /// <remarks>
        /// This method is not implemented.
        /// </remarks>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The target type of the conversion.</param>
        /// <param name="parameter">An optional parameter for the conversion.</param>
        /// <param name="culture">The culture information for the conversion.</param>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Converts a value to an integer representing the recommended row height for the current device platform and model.
        /// </summary>
        /// <param name="value">The value to convert. This parameter is ignored in the conversion logic.</param>
        /// <param name="targetType">The target type. This parameter is ignored in the conversion logic.</param>
        /// <param name="parameter">An optional parameter. This parameter is ignored in the conversion logic.</param>
        /// <param name="culture">The culture information. This parameter is ignored in the conversion logic.</param>
        /// <returns>
        /// An integer representing the recommended row height in pixels: 56 for a physical iPod, 90 for other iOS devices, or 0 for other platforms.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Only iOS returns a non-zero height. Every other platform gets 0.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // The model check is a case-sensitive substring match. Simulators never take this
                // branch.
                if (DeviceInfo.DeviceType == DeviceType.Physical && DeviceInfo.Model.Contains("iPod"))
                {
                    return 56;
                }

                return 90;
            }

            return 0;
        }
    }
}
