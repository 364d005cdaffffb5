using AccessControl.ViewModels.Scan;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts a barcode validity and enabled state represented by an <see cref="IBarcodeViewModel"/> instance into a <see cref="Color"/> value.
    /// </summary>
    /// <remarks>
    /// This converter is used to indicate the visual state of a barcode in the UI at runtime. 
    /// It can show when a barcode is valid, invalid, scanned, or unknown, using different colors.
    /// </remarks>
    public class BarcodeColourConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// Defines the <see cref="DefaultColour"/> bindable property.
        /// </summary>
        public static readonly BindableProperty DefaultColourProperty = BindableProperty.Create(nameof(DefaultColour), typeof(Color), typeof(BarcodeColourConverter), propertyChanged: onDefaultColourChanged);

        /// <summary>
        /// Defines the <see cref="ScannedColour"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ScannedColourProperty = BindableProperty.Create(nameof(ScannedColour), typeof(Color), typeof(BarcodeColourConverter), propertyChanged: onScannedColourChanged);

        /// <summary>
        /// Defines the <see cref="InvalidColour"/> bindable property.
        /// </summary>
        public static readonly BindableProperty InvalidColourProperty = BindableProperty.Create(nameof(InvalidColour), typeof(Color), typeof(BarcodeColourConverter), propertyChanged: onInvalidColourChanged);

        /// <summary>
        /// Gets or sets the default colour used to indicate the default state of a barcode.
        /// </summary>
        public Color DefaultColour { get; set; } = Colors.Transparent;

        /// <summary>
        /// Gets or sets the colour used to indicate a successfully scanned barcode.
        /// </summary>
        public Color ScannedColour { get; set; } = Colors.Green;

        /// <summary>
        /// Gets or sets the colour used to indicate an invalid barcode state.
        /// </summary>
        public Color InvalidColour { get; set; } = Colors.Red;

        /// <summary>
        /// Converts a barcode view model into a colour based on its validity and enabled state.
        /// </summary>
        /// <param name="value">The source property value, expected to be an <see cref="IBarcodeViewModel"/>.</param>
        /// <param name="targetType">The target type of the binding, typically <see cref="Color"/>.</param>
        /// <param name="parameter">An optional parameter for the converter.</param>
        /// <param name="culture">The culture information for the conversion.</param>
        /// <returns>
        /// The <see cref="Color"/> value corresponding to the barcode's state.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not an IBarcodeViewModel, including null, gets DefaultColour.
            if (value is IBarcodeViewModel barcodeViewModel)
            {
                // A disabled or invalid barcode shows InvalidColour even if it has been scanned.
                // This check must stay ahead of the ScanCount check.
                if (!barcodeViewModel.IsEnabled || !barcodeViewModel.IsValid)
                {
                    return InvalidColour;
                }

                // ScanCount counts scans. One or more scans on a barcode that is enabled and valid
                // gives ScannedColour.
                if (barcodeViewModel.ScanCount > 0)
                {
                    return ScannedColour;
                }
            }
            // Default
            return DefaultColour;
        }

        /// <summary>
        /// Converting a colour back to a barcode view model is not supported.
        /// </summary>
        /// <param name="value">The value produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">An optional parameter for the converter.</param>
        /// <param name="culture">The culture information for the conversion.</param>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Handles changes to the <see cref="DefaultColourProperty"/> bindable property.
        /// </summary>
        /// <param name="bindable">The bindable object on which the property changed.</param>
        /// <param name="oldValue">The previous value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private static void onDefaultColourChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The bindable property and the plain auto-property are kept in step by hand. Convert
            // reads the plain property, so without this callback a binding to
            // DefaultColourProperty would have no effect.
            BarcodeColourConverter barcodeColorConverter = (BarcodeColourConverter)bindable;
            // When a bound value is set, the initial Transparent default is overwritten.
            barcodeColorConverter.DefaultColour = (Color)newValue;
        }

        /// <summary>
        /// Handles changes to the <see cref="ScannedColourProperty"/> bindable property.
        /// </summary>
        /// <param name="bindable">The bindable object on which the property changed.</param>
        /// <param name="oldValue">The previous value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private static void onScannedColourChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BarcodeColourConverter barcodeColorConverter = (BarcodeColourConverter)bindable;
            // The colour set through the bindable property is copied into the auto-property that
            // Convert reads.
            barcodeColorConverter.ScannedColour = (Color)newValue;
        }

        /// <summary>
        /// Handles changes to the <see cref="InvalidColourProperty"/> bindable property.
        /// </summary>
        /// <param name="bindable">The bindable object on which the property changed.</param>
        /// <param name="oldValue">The previous value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private static void onInvalidColourChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BarcodeColourConverter barcodeColorConverter = (BarcodeColourConverter)bindable;
            // The colour set through the bindable property is copied into the auto-property that
            // Convert reads.
            barcodeColorConverter.InvalidColour = (Color)newValue;
        }
    }
}
