/*
 * Draws a single-value gauge whose filled part shows Value against an EmptyColor background.
 * Changing Value, Total, Percentage, Color or EmptyColor runs one shared callback. That callback
 * recomputes the read-only Percentage and Remaining properties from Value and Total, then rebuilds
 * the chart series. The series is also built once when the template is applied, so the chart has
 * content before any bound value changes.
 */
using AccessControl.Maui.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp.Views.Maui;

namespace AccessControl.Maui.UI.Controls.Charts;

public partial class PercentageChart : ContentView
{
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(
        nameof(Value),
        typeof(int),
        typeof(PercentageChart),
        0,
        BindingMode.OneWay,
        propertyChanged: OnRenderPropertyChanged
    );

    public static readonly BindableProperty TotalProperty = BindableProperty.Create(
        nameof(Total),
        typeof(int),
        typeof(PercentageChart),
        0,
        BindingMode.OneWay,
        propertyChanged: OnRenderPropertyChanged
    );

    /// <summary>
    /// Percentage holds a fraction, not a value scaled to 100. The private setter goes through
    /// SetValue, so a new value also reaches OnRenderPropertyChanged.
    /// </summary>
    public static readonly BindableProperty PercentageProperty = BindableProperty.Create(
        nameof(Percentage),
        typeof(double),
        typeof(PercentageChart),
        0.0,
        BindingMode.OneWay,
        propertyChanged: OnRenderPropertyChanged
    );

    public static readonly BindableProperty ColorProperty = BindableProperty.Create(
        nameof(Color),
        typeof(Color),
        typeof(PercentageChart),
        Colors.Black,
        BindingMode.OneWay,
        propertyChanged: OnRenderPropertyChanged
    );
    
    public static readonly BindableProperty EmptyColorProperty = BindableProperty.Create(
        nameof(EmptyColor),
        typeof(Color),
        typeof(PercentageChart),
        Colors.Grey,
        BindingMode.OneWay,
        propertyChanged: OnRenderPropertyChanged
    );

    /// <summary>
    /// Label and Remaining have no change callback. Changing Label alone does not redraw the gauge
    /// until another render property changes or the template is reapplied.
    /// </summary>
    public static readonly BindableProperty LabelProperty = BindableProperty.Create(
        nameof(Label),
        typeof(string),
        typeof(PercentageChart),
        "Percentage",
        BindingMode.OneWay
    );
    
    public static readonly BindableProperty RemainingProperty = BindableProperty.Create(
        nameof(Remaining),
        typeof(double),
        typeof(PercentageChart),
        0.0,
        BindingMode.OneWay
    );
    
    public int Value
    {
        get => (int)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public int Total
    {
        get => (int)GetValue(TotalProperty);
        set => SetValue(TotalProperty, value);
    }

    public double Percentage
    {
        get => (double)GetValue(PercentageProperty);
        private set => SetValue(PercentageProperty, value);
    }

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public Color EmptyColor
    {
        get => (Color)GetValue(EmptyColorProperty);
        set => SetValue(EmptyColorProperty, value);
    }

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public double Remaining
    {
        get => (double)GetValue(RemainingProperty);
        private set => SetValue(RemainingProperty, value);
    }
    
    public PercentageChart()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The first chart is built here, using whatever property values are set at this point.
    /// </summary>
    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        UpdateChart();
    }

    private static void OnRenderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (PercentageChart)bindable;

        // Total of zero gives 0 instead of dividing by zero. For example, Value 3 and Total 4 give
        // 0.75.
        control.Percentage = control.Total != 0 ? (double)control.Value / (double)control.Total : 0;
        
        // Remaining is a plain difference and is not clamped. Value 5 with Total 4 gives -1.
        control.Remaining = control.Total - control.Value;

        control.UpdateChart();
    }

    /// <summary>
    /// Each call builds a new series from the current Value, Label, Color and EmptyColor and
    /// replaces the old one, rather than editing it in place. The point label shows the raw
    /// PrimaryValue, which is Value, not Percentage.
    /// </summary>
    private void UpdateChart()
    {
        var chartSeries = new GaugeBuilder()
            .WithLabelsSize(10)
            .WithLabelsPosition(PolarLabelsPosition.End)
            .WithLabelFormatter(point => point.PrimaryValue.ToString())
            .WithInnerRadius(3)
            .WithBackgroundInnerRadius(3)
            .WithMaxColumnWidth(3)
            .WithBackgroundMaxRadialColumnWidth(3)
            .WithBackground(new SolidColorPaint(EmptyColor.ToSKColor()))
            .AddValue(Value, Label, Color.ToSKColor())
            .BuildSeries();

        // Assigning Series to the PieChart element is what makes the gauge redraw.
        PieChart.Series = chartSeries;
    }
}
