/*
 * Receives a scan mode and a pass-out flag as navigation query values and passes them to the view
 * model as its init arguments when the lifecycle attachment asks for them.
 */
using System;
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Scan;
using DorvoTia.Scanning.Models;

namespace AccessControl.Maui.UI.Pages.Scan;

[QueryProperty(nameof(PreSelectedScanMode), nameof(PreSelectedScanMode))]
[QueryProperty(nameof(AreaIsPassOut), nameof(AreaIsPassOut))]
public partial class ScanModeSelectorPage
{
    public ScanMode PreSelectedScanMode { get; set; }

    public bool AreaIsPassOut { get; set; }

    public ScanModeSelectorPage(ScanModeSelectorViewModel viewModel)
    {
        InitializeComponent();

        // A null view model throws here, before any lifecycle attachment.
        BindingContext = viewModel
            ?? throw new ArgumentNullException(nameof(viewModel));

        // The lambda reads both properties when it is invoked, not during construction, so query
        // values set after the constructor still reach the view model.
        this.AttachLifecycleToViewModel(viewModel,
            () => new ScanModeSelectorViewModelInitArgs(
                PreSelectedScanMode, AreaIsPassOut));
    }
}
