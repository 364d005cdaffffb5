using System.Globalization;

namespace AccessControl.Maui.UI.Converters
{
    /// <summary>
    /// Converts a current value using a comparison number provided in the parameter.
    /// </summary>
    public class StatusColourConverter : IValueConverter
    {
        /// <summary>
        /// Represents the HTML color code used to indicate an unfavourable state in the user interface.
        /// </summary>
        private const string BAD = "#f03d3e";
        /// <summary>
        /// Represents the HTML color code used to indicate a favourable state in the user interface.
        /// </summary>
        private const string GOOD = "#0c9a9a";
        /// <summary>
        /// Determines the color status indicator based on the specified value and optional validation parameter.
        /// </summary>
        /// <param name="value">The value to evaluate. Supported types are string, bool, int, and long.</param>
        /// <param name="targetType">The type to which the result should be converted. This parameter is unused in the implementation.</param>
        /// <param name="parameter">An optional comparison value. For numeric values, this can be a single upper bound "number", or
        /// "&lt;;number" or "&gt;;number" to evaluate against a boundary; numeric values are also evaluated as zero versus non-zero.</param>
        /// <param name="culture">The culture information to use for conversion. This parameter is unused in the implementation.</param>
        /// <returns>
        /// An object representing the status color: the bad colour if the value is considered bad, otherwise the good colour.
        /// </returns>
        /// <exception cref="NotImplementedException">Thrown if the parameter format is not supported.</exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every unsupported input, including null, is shown as BAD.
            if (value == null)
            {
                return Color.FromArgb(BAD);
            }
            else if (value is bool)
            {
                if ((bool)value)
                {
                    return Color.FromArgb(GOOD);
                }
                else
                {
                    return Color.FromArgb(BAD);
                }
            }
            else if (value is string)
            {
                // An empty string is BAD. Whitespace-only text still counts as GOOD.
                if (string.IsNullOrEmpty((string)value))
                {
                    return Color.FromArgb(BAD);
                }

                return Color.FromArgb(GOOD);
            }
            else if (value is int || value is long)
            {
                if (parameter != null)
                {
                    // The parameter forms are "N" or "op;N". A third part is ignored silently and
                    // the value then gets the zero check only.
                    string[] values = parameter.ToString().Split(';');
                    // The single-number form is an upper bound. For example, "5" makes 6 BAD and 5
                    // pass on to the zero check. long.Parse throws on text that is not numeric.
                    if (values.Length == 1 && long.Parse(values[0]) < long.Parse(value.ToString()))
                    {
                        return Color.FromArgb(BAD);
                    }
                    else if (values.Length == 2)
                    {
                        switch (values[0])
                        {
                            case "<":
                                // For example, "<;10" makes any value above 10 BAD.
                                if (long.Parse(values[1]) < long.Parse(value.ToString()))
                                {
                                    return Color.FromArgb(BAD);
                                }

                                break;
                            case ">":
                                // For example, ">;3" makes any value below 3 BAD.
                                if (long.Parse(values[1]) > long.Parse(value.ToString()))
                                {
                                    return Color.FromArgb(BAD);
                                }

                                break;
                            default:
                                // An operator other than "<" or ">" throws during conversion.
                                throw new NotImplementedException();
                        }
                    }
                }

                // Zero is BAD even when it is inside the parameter bounds. For example, with "5",
                // a value of 0 is still BAD.
                if (long.Parse(value.ToString()) == 0)
                {
                    return Color.FromArgb(BAD);
                }

                return Color.FromArgb(GOOD);
            }
            else
            {
                return Color.FromArgb(BAD);
            }
        }

        /// <summary>
        /// Converts a value from a target type back to its original value.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">An optional parameter for the conversion.</param>
        /// <param name="culture">The culture information used for the conversion.</param>
        /// <exception cref="NotImplementedException">This method is not implemented.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
