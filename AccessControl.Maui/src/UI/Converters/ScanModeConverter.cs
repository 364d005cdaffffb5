using AccessControl.ViewModels.Extensions;
using DorvoTia.Scanning.Models;
using System.Globalization;

namespace AccessControl.Maui.UI.Converters;

/// <summary>
/// Converts ScanMode to its display name for audit display purposes.
/// </summary>
internal class ScanModeConverter : IValueConverter
{
    /// <summary>
    /// Converts a ScanMode instance to its display name using the appropriate extension method.
    /// </summary>
    /// <param name="value">The value to convert. Expected to be a <see cref="ScanMode"/> instance.</param>
    /// <param name="targetType">unused</param>
    /// <param name="parameter">unused</param>
    /// <param name="culture">unused</param>
    /// <returns>
    /// Either Control Event, Unlocked or Standard
    /// </returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Anything that is not a ScanMode, including null, gives null to the binding.
        return value is ScanMode scanMode ? scanMode.DisplayName() : null;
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
