/*
 * Bindable chart control plotting scan counts per point in time as a column chart. Setting Data,
 * Color or LabelColor, or applying the template, rebuilds the series and axes from scratch;
 * nothing is drawn while Data is null or empty. Columns and X labels are both built from Data
 * sorted by time, so each column index lines up with its label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using Microsoft.Maui.Graphics;
using SkiaSharp.Views.Maui;

namespace AccessControl.Maui.UI.Controls.Charts;

public partial class ScansByTimeChart : ContentView
{
    /// <summary>
    /// Each pair is a time and the number of scans at that time; order does not matter because
    /// UpdateChart sorts it.
    /// </summary>
    public static readonly BindableProperty DataProperty = BindableProperty.Create(
        nameof(Data),
        typeof(IEnumerable<KeyValuePair<DateTime, int>>),
        typeof(ScansByTimeChart),
        propertyChanged: OnDataChanged);

    public static readonly BindableProperty ColorProperty = BindableProperty.Create(
        nameof(Color),
        typeof(Color),
        typeof(PercentageChart),
        Colors.Black,
        propertyChanged: OnDataChanged);

    public static readonly BindableProperty LabelColorProperty = BindableProperty.Create(
        nameof(LabelColor),
        typeof(Color),
        typeof(PercentageChart),
        Colors.Black,
        propertyChanged: OnDataChanged);

    public IEnumerable<KeyValuePair<DateTime, int>> Data
    {
        get => (IEnumerable<KeyValuePair<DateTime, int>>)GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public Color LabelColor
    {
        get => (Color)GetValue(LabelColorProperty);
        set => SetValue(LabelColorProperty, value);
    }

    public ScansByTimeChart()
    {
        InitializeComponent();
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        UpdateChart();
    }

    private static void OnDataChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var scansByTimeChart = (ScansByTimeChart)bindable;

        scansByTimeChart.UpdateChart();
    }

    private void UpdateChart()
    {
        // Null or empty data leaves whatever chart was drawn before unchanged.
        if (Data != null && Data.Any())
        {
            var values = Data.OrderBy(d => d.Key).ToList();

            Chart.Series =
            [
                new ColumnSeries<KeyValuePair<DateTime, int>>
                {
                    // Columns are placed by list index rather than by time, so gaps between times
                    // are not shown to scale; the tooltip shows the count and the time.
                    Values = values,
                    Fill = new SolidColorPaint(Color.ToSKColor()),
                    XToolTipLabelFormatter = point => $"{point.Model.Value} scans",
                    YToolTipLabelFormatter = point => $"{point.Model.Key}",
                    DataLabelsPaint = new SolidColorPaint(LabelColor.ToSKColor()),
                    Mapping = (item, index) => new Coordinate(index, item.Value)
                }
            ];

            // Only the first Y axis is styled, and only if it is an Axis; counts start at zero in
            // steps of at least one.
            if (Chart.YAxes.First() is Axis yAxis)
            {
                yAxis.LabelsPaint = new SolidColorPaint(LabelColor.ToSKColor());
                yAxis.MinLimit = 0;
                yAxis.MinStep = 1;
            }

            Chart.XAxes =
            [
                new Axis
                {
                    // Limits 0 to 8 show about nine columns at once; with ZoomMode X the rest is
                    // reached by panning.
                    MinLimit = 0,
                    MaxLimit = 8,
                    LabelsRotation = 45,
                    TextSize = 8,
                    Labels = Data.OrderBy(d => d.Key).Select(k => $"{k.Key:m} {k.Key:t}").ToList(),
                    LabelsPaint = new SolidColorPaint(LabelColor.ToSKColor()),
                    ForceStepToMin = true,
                    MinStep = 1
                }
            ];

            Chart.ZoomMode = LiveChartsCore.Measure.ZoomAndPanMode.X;
            Chart.TooltipPosition = LiveChartsCore.Measure.TooltipPosition.Top;
            Chart.TooltipTextSize = 12;
        }
    }
}
