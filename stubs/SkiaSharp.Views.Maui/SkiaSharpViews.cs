// Working replacement of the SkiaSharp.Views.Maui packages (not served by any registry here):
// UseSkiaSharp and the colour conversion the app calls.
using Microsoft.Maui.Hosting;
using SkiaSharp;

namespace SkiaSharp.Views.Maui
{
    public static class Extensions
    {
        /// <summary>The same colour as 8-bit RGBA.</summary>
        public static SKColor ToSKColor(this Microsoft.Maui.Graphics.Color color)
        {
            color ??= Microsoft.Maui.Graphics.Colors.Transparent;
            return new SKColor((byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255), (byte)(color.Alpha * 255));
        }
    }
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Nothing to register: no SkiaSharp view is drawn without a screen.</summary>
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
