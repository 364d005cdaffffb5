/*
 * Converts this library's barcode flag set into a list of ZXing formats and provides three preset
 * flag combinations. ToZXingList walks every declared enum value and keeps each one whose bits are
 * all set in the input. It casts each kept value to the ZXing enum by number, so the result
 * depends on the two enums sharing numeric values. The presets are expression-bodied properties,
 * so each access recomputes the OR of their members.
 */
using System;
using System.Collections.Generic;
using ZXing;

namespace DorvoTia.Maui.Barcode
{
    public static class BarcodeFormats
    {
        internal static IList<ZXing.BarcodeFormat> ToZXingList(this DorvoTia.Maui.Barcode.BarcodeFormat formats)
        {
            List<ZXing.BarcodeFormat> results = new List<ZXing.BarcodeFormat>();
            // Enum.GetValues returns members in ascending numeric order, so the list follows that
            // order. For example, QrCode | Ean13 yields two entries. Any member with value zero
            // passes HasFlag for every input and is always added.
            BarcodeFormat[] enumValues = Enum.GetValues<BarcodeFormat>();
            foreach (BarcodeFormat value in enumValues)
            {
                if (formats.HasFlag(value))
                {
                    // This cast converts by numeric value, not by member name.
                    results.Add((ZXing.BarcodeFormat)value);
                }
            }
            return results;
        }

        /// <summary>
        /// Each preset is a bitwise OR of flags and can be passed straight to ToZXingList or
        /// combined further with | and &amp;.
        /// </summary>
        public static BarcodeFormat OneDimensional =>
            BarcodeFormat.Codabar |
            BarcodeFormat.Code39 |
            BarcodeFormat.Code93 |
            BarcodeFormat.Code128 |
            BarcodeFormat.Ean8 |
            BarcodeFormat.Ean13 |
            BarcodeFormat.Itf |
            BarcodeFormat.Rss14 |
            BarcodeFormat.RssExpanded |
            BarcodeFormat.UpcA |
            BarcodeFormat.UpcE;

        public static BarcodeFormat TwoDimensional =>
            BarcodeFormat.Aztec |
            BarcodeFormat.DataMatrix |
            BarcodeFormat.Itf |
            BarcodeFormat.MaxiCode |
            BarcodeFormat.Pdf417 |
            BarcodeFormat.QrCode |
            BarcodeFormat.UpcEanExtension |
            BarcodeFormat.Msi |
            BarcodeFormat.Plessey |
            BarcodeFormat.Imb;

        public static BarcodeFormat All =>
            BarcodeFormat.Aztec |
            BarcodeFormat.Codabar |
            BarcodeFormat.Code39 |
            BarcodeFormat.Code93 |
            BarcodeFormat.Code128 |
            BarcodeFormat.DataMatrix |
            BarcodeFormat.Ean8 |
            BarcodeFormat.Ean13 |
            BarcodeFormat.Itf |
            BarcodeFormat.MaxiCode |
            BarcodeFormat.Pdf417 |
            BarcodeFormat.QrCode |
            BarcodeFormat.Rss14 |
            BarcodeFormat.RssExpanded |
            BarcodeFormat.UpcA |
            BarcodeFormat.UpcE |
            BarcodeFormat.UpcEanExtension |
            BarcodeFormat.Msi |
            BarcodeFormat.Plessey |
            BarcodeFormat.Imb |
            BarcodeFormat.PharmaCode;
    }
}
