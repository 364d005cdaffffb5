using System.ComponentModel;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts a boolean value to a corresponding string based on configured +true+ and +false+ values.
    /// </summary>
    /// <remarks>
    /// This converter is typically used in XAML bindings where a boolean value must be represented
    /// as a specific string. The strings can be customized by bindings to <see cref="TrueStringProperty"/> and
    /// <see cref="FalseStringProperty"/>.
    /// </remarks>
    public class BoolToStringConverter : IValueConverter, INotifyPropertyChanged
    {
        /// <summary>
        /// Defines the <see cref="TrueStringProperty"/> bindable property.
        /// </summary>
        public static readonly BindableProperty TrueStringProperty = BindableProperty.Create(nameof(TrueString), typeof(string), typeof(BoolToStringConverter), string.Empty);

        /// <summary>
        /// Defines the <see cref="FalseStringProperty"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FalseStringProperty = BindableProperty.Create(nameof(FalseString), typeof(string), typeof(BoolToStringConverter), string.Empty);

        /// <summary>
        /// The backing fields start empty, so an unset TrueString or FalseString gives "".
        /// </summary>
        private string _trueString = string.Empty;
        private string _falseString = string.Empty;

        /// <summary>
        /// Gets or sets the string that should be returned when the input value is +true+.
        /// </summary>
        public string TrueString
        {
            get
            {
                return _trueString;
            }
            set
            {
                _trueString = value;
                // The bindable properties declared above are not wired to these fields. Only this
                // event reports a change.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TrueStringProperty)));
            }
        }

        /// <summary>
        /// Gets or sets the string that should be returned when the input value is +false+.
        /// </summary>
        public string FalseString
        {
            get
            {
                return _falseString;
            }
            set
            {
                _falseString = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FalseStringProperty)));
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        /// <remarks>
        /// This event is raised when the underlying string property is updated, allowing bindings to react
        /// to changes in the configured value.
        /// </remarks>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Converts a boolean value to the configured +true+ or +false+ string.
        /// </summary>
        /// <param name="value">The boolean value from the binding source.</param>
        /// <param name="targetType">The target type of the binding.</param>
        /// <param name="parameter">A parameter for conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <returns>
        /// The configured string representing the boolean value: <see cref="TrueString"/> for +true+ and
        /// <see cref="FalseString"/> for +false+.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct cast throws on null or on any value that is not a bool.
            if ((bool)value)
            {
                return TrueString;
            }
            else
            {
                return FalseString;
            }
        }

        /// <summary>
        /// Converts the configured string back to a boolean value.
        /// </summary>
        /// <param name="value">The string representing a boolean value.</param>
        /// <param name="targetType">The target type of the binding.</param>
        /// <param name="parameter">A parameter for conversion. This parameter is unused in the implementation.</param>
        /// <param name="culture">The culture information for the conversion. This parameter is unused in the implementation.</param>
        /// <returns>
        /// +true+ when the input string equals <see cref="TrueString"/>; otherwise, +false+.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any string other than TrueString, including FalseString or unrelated text, gives
            // false. Equals is ordinal and case-sensitive.
            if (TrueString.Equals((string)value))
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
