/*
 * Lets the user pick a scan mode from all ScanMode values, showing PassOut only when the area is
 * pass-out and preselecting a mode. The chosen mode is sent back as a
 * ScanModeSelectionViewBackRequested notification. FinalizeSelection sends it; otherwise
 * deactivation sends the current selection. IsFinalized is cleared at every initialization so each
 * visit sends its own result.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.Scanning;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Scan;

public class ScanModeSelectorViewModelInitArgs
{
    public ScanModeSelectorViewModelInitArgs(ScanMode? preSelectedScanMode, bool areaIsPassOut)
    {
        PreSelectedScanMode = preSelectedScanMode;
        AreaIsPassOut = areaIsPassOut;
    }
    public ScanMode? PreSelectedScanMode { get; }
    public bool AreaIsPassOut { get; }
}

public partial class ScanModeSelectorViewModel : PageViewModel<ScanModeSelectorViewModelInitArgs>
{
    private readonly IMediator _mediator;
    [ObservableProperty]
    private ScanMode _selectedScanMode;
    private readonly ObservableCollection<ScanMode> _scanModes;
    public ReadOnlyObservableCollection<ScanMode> ScanModes { get; }
    private bool IsFinalized { get; set; }

    public ScanModeSelectorViewModel(IMediator mediator, IPopupManager popupManager, ILogger<ScanModeSelectorViewModel> logger) : base(popupManager, logger)
    {
        _mediator = mediator;
        var scanModes = Enumeration.GetAll<ScanMode>();

        _scanModes = new ObservableCollection<ScanMode>(scanModes);
        ScanModes = new ReadOnlyObservableCollection<ScanMode>(_scanModes);
       

        
    }

    /// <summary>
    /// Each initialization adds or removes PassOut again and resets the selection.
    /// </summary>
    protected override bool CanReInitialize => true;

    protected override Task HandleInitializeAsync(ScanModeSelectorViewModelInitArgs args, CancellationToken cancellationToken = default)
    {
        IsFinalized = false;
        if (args.AreaIsPassOut)
        {
            if (_scanModes.Any(sm => sm == ScanMode.PassOut) == false)
            {
                // Inserting at index 1 puts PassOut second and needs at least one mode already in
                // the list.
                _scanModes.Insert(1, ScanMode.PassOut);
            }
        }
        else
        {
            if (_scanModes.Any(sm => sm == ScanMode.PassOut))
            {
                _scanModes.Remove(ScanMode.PassOut);
            }
        }
        // A null preselection falls back to PassIn. A preselected PassOut that was just removed
        // matches nothing, so PassIn is chosen as well.
        SelectedScanMode = _scanModes.FirstOrDefault(sm => sm.Id == (args.PreSelectedScanMode ?? ScanMode.PassIn).Id) ?? ScanMode.PassIn;

        return Task.CompletedTask;
    }

    [RelayCommand]
    private async Task FinalizeSelection(ScanMode selectedScanMode)
    {
        SelectedScanMode = selectedScanMode;
        await _mediator.Publish(new ScanModeSelectionViewBackRequested(SelectedScanMode));
        // Set only after publishing so that HandleDeactive does not send a second notification for
        // the same visit.
        IsFinalized = true;
    }

    protected override void HandleDeactive()
    {
        // Leaving without finalizing still reports the current selection, so the previous view
        // receives a mode either way.
        if (IsFinalized == false)
        {
            _mediator.Publish(new ScanModeSelectionViewBackRequested(SelectedScanMode));
        }
        base.HandleDeactive();
    }
}
