using DorvoTia.Scanning.Models;
using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts ScanResultType to Color for audit display purposes.
    /// Returns Green for scan results and Red for all Errors
    /// </summary>
    public class ScanResultTypeToColorConverter : IValueConverter
    {
        /// <summary>
        /// Converts a ScanResultType instance to a colour based on whether the result is a success.
        /// </summary>
        /// <param name="value">The value to convert. Expected to be a <see cref="ScanResultType"/> instance.</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>
        /// Green for a successful result, Red otherwise, or null if the value is not a ScanResultType
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For a value that is not a ScanResultType, null is returned so the binding falls back
            // to its own default.
            return value is ScanResultType scanResultType ? scanResultType.IsSuccess ? Colors.Green : Colors.Red : null;
        }

        /// <summary>
        /// unused
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
