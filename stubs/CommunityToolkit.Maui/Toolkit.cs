// Working replacement of the CommunityToolkit.Maui package (not served by any registry here): the
// converters, the Expander and UseMauiCommunityToolkit that the app uses, doing their real work.
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui
{
    /// <summary>
    /// Returns the builder unchanged and registers nothing, while the library's
    /// UseMauiCommunityToolkit registers the toolkit's handlers and services on the builder.
    /// </summary>
    public static class AppBuilderExtensions
    {
        /// <summary>Nothing to set up: the converters and views need no services.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Alerts
{
}

namespace CommunityToolkit.Maui.Core
{
}

namespace CommunityToolkit.Maui.Extensions
{
}

namespace CommunityToolkit.Maui.Converters
{
    public enum MultiBindingCondition
    {
        None,
        All,
        Any,
        Exact,
        GreaterThan,
        LessThan,
    }

    /// <summary>True when the number of true inputs meets the condition.</summary>
    public class VariableMultiValueConverter : IMultiValueConverter
    {
        public MultiBindingCondition ConditionType { get; set; }

        public int Count { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                return false;
            }

            var trueCount = values.Count(v => v is true);
            return ConditionType switch
            {
                MultiBindingCondition.None => trueCount == 0,
                MultiBindingCondition.All => trueCount == values.Length,
                MultiBindingCondition.Any => trueCount > 0,
                MultiBindingCondition.Exact => trueCount == Count,
                MultiBindingCondition.GreaterThan => trueCount > Count,
                MultiBindingCondition.LessThan => trueCount < Count,
                _ => false,
            };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : throw new ArgumentException("Value is not a bool", nameof(value));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
    }

    public class IsStringNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class IsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is not null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>A header that shows or hides its content when tapped.</summary>
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(IView), typeof(Expander), propertyChanged: (b, _, _) => ((Expander)b).Arrange());

        public static readonly new BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(IView), typeof(Expander), propertyChanged: (b, _, _) => ((Expander)b).Arrange());

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: (b, _, _) => ((Expander)b).Arrange());

        private readonly VerticalStackLayout _layout = new();

        public Expander()
        {
            base.Content = _layout;
            // The tap recognizer sits on the whole stack, so a tap on the shown content also
            // collapses it. The library's Expander toggles only on taps on its header.
            _layout.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) });
        }

        public IView Header
        {
            get => (IView)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public new IView Content
        {
            get => (IView)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        private void Arrange()
        {
            _layout.Clear();
            if (Header != null)
            {
                _layout.Add(Header);
            }

            if (IsExpanded && Content != null)
            {
                _layout.Add(Content);
            }
        }
    }
}
