/*
 * Provides an overlay sheet that slides its main content up and down while fading a background
 * layer in and out, driven by the two-way bindable IsOpen property. Changing IsOpen runs
 * OnIsOpenChanged, which calls OpenBottomSheet or CloseBottomSheet.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace AccessControl.Maui.UI.Controls;

public partial class BottomSheet : ContentView
{
    /// <summary>
    /// Returns the grid's live child list, so items that callers add appear inside the sheet.
    /// </summary>
    public IList<IView> BottomSheetContent => BottomSheetContentGrid.Children;

    const uint SHORT_DURATION = 250;
    const uint REGULAR_DURATION = 500;

    /// <summary>
    /// SheetHeight (default 238) is the downward offset that CloseBottomSheet slides the content
    /// to.
    /// </summary>
    public static readonly BindableProperty SheetHeightProperty = BindableProperty.Create(
        nameof(SheetHeight), typeof(double),
        typeof(BottomSheet), 238.0,
        BindingMode.OneWay,
        (_, value) => value != null);

    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(
        nameof(IsOpen), typeof(bool), typeof(BottomSheet), false,
        BindingMode.TwoWay,
        propertyChanged: OnIsOpenChanged);

    public double SheetHeight
    {
        get => (double)GetValue(SheetHeightProperty);
        set => SetValue(SheetHeightProperty, value);
    }

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    public BottomSheet()
    {
        InitializeComponent();
        // Starts closed, so touches pass through to the controls underneath.
        InputTransparent = true;
        BackgroundFader.IsVisible = false;
    }

    public async Task OpenBottomSheet()
    {
        InputTransparent = false;
        BackgroundFader.IsVisible = true;
        // This fade isn't awaited, so it finishes at 250 ms, while the method returns after the
        // 500 ms slide.
        BackgroundFader.FadeTo(1, SHORT_DURATION, Easing.SinInOut);
        await MainContent.TranslateTo(0, 0, REGULAR_DURATION, Easing.SinInOut);
    }

    public async Task CloseBottomSheet()
    {
        // The slide runs alongside the awaited fade, and both last 250 ms.
        MainContent.TranslateTo(0, SheetHeight, SHORT_DURATION, Easing.SinInOut);
        await BackgroundFader.FadeTo(0, SHORT_DURATION, Easing.SinInOut);
        BackgroundFader.IsVisible = false;
        InputTransparent = true;
    }

    /// <summary>
    /// Property-changed callbacks return void, which makes this async void.
    /// </summary>
    static async void OnIsOpenChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var b = bindable as BottomSheet;
        if ((bool)newValue)
            await b.OpenBottomSheet();
        else
            await b.CloseBottomSheet();
    }
}
