// Plain stand-in for LiveChartsCore.SkiaSharpView.Maui (a renderer, not served by any registry
// here): chart views that hold their series and axes and draw nothing; and the gauge builder the
// app uses, built on LiveChartsCore's own gauge generator.
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView.Extensions;
using LiveChartsCore.SkiaSharpView.Painting;
using Microsoft.Maui.Controls;
using SkiaSharp;

namespace LiveChartsCore.SkiaSharpView.Maui
{
    /// <summary>A pie or gauge chart; it keeps what it is given.</summary>
    public class PieChart : ContentView
    {
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(double?), typeof(PieChart));

        /// <summary>
        /// Series is a plain property here, not a bindable one as in the library. Only direct
        /// assignment reaches it, and nothing is drawn from it, unlike the library's chart, which
        /// renders its series with SkiaSharp.
        /// </summary>
        public IEnumerable<ISeries> Series { get; set; } = [];

        public double InitialRotation { get; set; }

        public double? MaxValue
        {
            get => (double?)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }
    }

    /// <summary>A chart on two axes; it keeps what it is given.</summary>
    public class CartesianChart : ContentView
    {
        /// <summary>
        /// Series is a plain property, as on PieChart, so a XAML binding to it finds no bindable
        /// property. The library's CartesianChart exposes it as bindable and draws it, while this
        /// one only keeps it.
        /// </summary>
        public IEnumerable<ISeries> Series { get; set; } = [];

        public IEnumerable<ICartesianAxis> XAxes { get; set; } = [new Axis()];

        public IEnumerable<ICartesianAxis> YAxes { get; set; } = [new Axis()];

        public ZoomAndPanMode ZoomMode { get; set; }

        public TooltipPosition TooltipPosition { get; set; }

        public double TooltipTextSize { get; set; }
    }
}

namespace LiveChartsCore.SkiaSharpView
{
    public static class ChartPointExtensions
    {
        extension(ChartPoint point)
        {
            /// <summary>The point's primary value.</summary>
            public double PrimaryValue => point.Coordinate.PrimaryValue;
        }
    }

    /// <summary>Builds a solid gauge: one series per value, over a background series.</summary>
    public class GaugeBuilder
    {
        private readonly List<(double Value, string Label, SKColor Color)> _values = new();
        private double _labelsSize = 12;
        private PolarLabelsPosition _labelsPosition = PolarLabelsPosition.ChartCenter;
        private Func<ChartPoint, string> _labelFormatter = point => point.Coordinate.PrimaryValue.ToString();
        private double _innerRadius;
        private double _backgroundInnerRadius;
        private double _maxColumnWidth = double.MaxValue;
        private double _backgroundMaxRadialColumnWidth = double.MaxValue;
        private SolidColorPaint _background;

        public GaugeBuilder WithLabelsSize(double size) { _labelsSize = size; return this; }

        public GaugeBuilder WithLabelsPosition(PolarLabelsPosition position) { _labelsPosition = position; return this; }

        public GaugeBuilder WithLabelFormatter(Func<ChartPoint, string> formatter) { _labelFormatter = formatter; return this; }

        public GaugeBuilder WithInnerRadius(double radius) { _innerRadius = radius; return this; }

        public GaugeBuilder WithBackgroundInnerRadius(double radius) { _backgroundInnerRadius = radius; return this; }

        public GaugeBuilder WithMaxColumnWidth(double width) { _maxColumnWidth = width; return this; }

        public GaugeBuilder WithBackgroundMaxRadialColumnWidth(double width) { _backgroundMaxRadialColumnWidth = width; return this; }

        public GaugeBuilder WithBackground(SolidColorPaint background) { _background = background; return this; }

        public GaugeBuilder AddValue(double value, string label, SKColor color) { _values.Add((value, label, color)); return this; }

        public IEnumerable<ISeries> BuildSeries()
        {
            var items = _values.Select(v => new GaugeItem(v.Value, series =>
            {
                series.Name = v.Label;
                series.Fill = new SolidColorPaint(v.Color);
                series.InnerRadius = _innerRadius;
                series.MaxRadialColumnWidth = _maxColumnWidth;
                series.DataLabelsSize = _labelsSize;
                series.DataLabelsPosition = _labelsPosition;
                series.DataLabelsFormatter = _labelFormatter;
            })).ToList();
            items.Add(new GaugeItem(GaugeItem.Background, series =>
            {
                series.Fill = _background;
                series.InnerRadius = _backgroundInnerRadius;
                series.MaxRadialColumnWidth = _backgroundMaxRadialColumnWidth;
            }));

            return GaugeGenerator.BuildSolidGauge([.. items]);
        }
    }
}
