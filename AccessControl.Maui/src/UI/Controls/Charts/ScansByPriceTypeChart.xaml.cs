/*
 * Exposes a one-way bindable sequence of string-to-count pairs on a content view whose layout is
 * built from XAML by InitializeComponent.
 */
using System.Collections.Generic;

using Microsoft.Maui.Controls;

namespace AccessControl.Maui.UI.Controls.Charts;

public partial class ScansByPriceTypeChart : ContentView
{
    /// <summary>
    /// No default value is given, so Data reads as null until a binding or caller sets it.
    /// </summary>
    public static readonly BindableProperty DataProperty =
        BindableProperty.Create(
            nameof(Data),
            typeof(IEnumerable<KeyValuePair<string, int>>),
            typeof(ScansByPriceTypeChart),
            defaultBindingMode: BindingMode.OneWay);

    public IEnumerable<KeyValuePair<string, int>> Data
    {
        get => (IEnumerable<KeyValuePair<string, int>>)GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }

    public ScansByPriceTypeChart()
    {
        InitializeComponent();
    }
}
