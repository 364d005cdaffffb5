using CommunityToolkit.Mvvm.Input;

namespace AccessControl.ViewModels.Scan;

/// <summary>
/// View model for our barcode.
/// </summary>
public interface IBarcodeViewModel
{
    string Barcode { get; set; }
    /// <summary>
    /// Kept apart from IsEnabled, so a barcode can be valid yet disabled.
    /// </summary>
    bool IsValid { get; set; }
    bool IsEnabled { get; set; }
    int ScanCount { get; set; }
}
