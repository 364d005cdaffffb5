using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AccessControl.ViewModels.Scan;

/// <summary>
/// One ticket row of the order details page; tapping it toggles its selection.
/// </summary>
public partial class BarcodeViewModel : ObservableObject, IBarcodeViewModel
{
    [ObservableProperty]
    private bool _isSelected;

    public string Barcode { get; set; }

    public string Narrative { get; set; }

    public string ScanInfo { get; set; }

    public string? SeatInfo { get; set; }

    public bool IsValid { get; set; }

    public bool IsEnabled { get; set; }

    public int ScanCount { get; set; }

    /// <summary>
    /// Raised whenever IsSelected changes.
    /// </summary>
    public event EventHandler? SelectionChanged;

    partial void OnIsSelectedChanged(bool value) => SelectionChanged?.Invoke(this, EventArgs.Empty);

    [RelayCommand]
    private void ChangeIsSelected() => IsSelected = !IsSelected;
}
