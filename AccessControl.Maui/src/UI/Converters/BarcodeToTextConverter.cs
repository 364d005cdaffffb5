using AccessControl.Maui.Infrastructure;
using AccessControl.ViewModels.Scan;
using System;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts a barcode view model into a formatted text representation based on its state.
    /// </summary>
    /// <remarks>
    /// This converter translates the state of the barcode (e.g. disabled or cancelled) into a localized string.
    /// It is primarily used in the UI to display barcodes with status information.
    /// </remarks>
    public class BarcodeToTextConverter : IValueConverter
    {
        /// <summary>
        /// Converts the given barcode view model into a human-readable text that may include status information.
        /// </summary>
        /// <param name="value">The barcode view model to convert.</param>
        /// <param name="targetType">The target type for the conversion. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional parameter for conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for conversion. This parameter is unused in the implementation as resources are resolved directly.</param>
        /// <returns>
        /// The barcode string, possibly appended with status text such as "(Cancelled)" or "(Disabled)".
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not an IBarcodeViewModel, or is null, gives an empty string.
            string response = string.Empty;
            if (value is IBarcodeViewModel barcodeViewModel)
            {
                response = barcodeViewModel.Barcode;

                // Invalid is checked before disabled, so a barcode that is both shows only the
                // cancelled suffix. For example, a barcode of "ABC" becomes "ABC (text)", with the
                // text taken from Barcode_Cancelled_Text.
                if (!barcodeViewModel.IsValid)
                {
                    // The suffix text comes from the resource class, so it follows the resource
                    // culture rather than the culture parameter.
                    return response + " (" + Resources.Scanning.OrderDetails.Barcode_Cancelled_Text + ")";
                }
                else if (!barcodeViewModel.IsEnabled)
                {
                    return response + " (" + Resources.Scanning.OrderDetails.Barcode_Disabled_Text + ")";
                }
            }

            return response;
        }

        /// <summary>
        /// Converts a formatted text string back into a domain object, if supported.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">An optional parameter for the conversion.</param>
        /// <param name="culture">The culture information for the conversion.</param>
        /// <exception cref="System.NotImplementedException">This method is not implemented.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
