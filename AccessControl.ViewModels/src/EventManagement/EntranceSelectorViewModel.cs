/*
 * Loads one area and its entrances for a selection page, selects an entrance given in the init
 * args, and reports the user's choice through MediatR notifications. Each initialization clears
 * the current selection, fetches the area and then its entrances through the area configuration
 * service, and looks up the pre-selected id in the loaded list. Picking a different entrance
 * publishes it, and deselecting publishes null.
 */
using System.Collections.ObjectModel;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.Resources;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.EventManagement;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;

namespace AccessControl.ViewModels.EventManagement;

public partial class EntranceSelectorViewModel : PageViewModel<EntranceSelectorViewModelInitArgs>
{
    private readonly IMediator _mediator;
    private readonly IAreaConfigurationService _areaConfigurationService;
    /// <summary>
    /// Kept after initialization so SelectEntrance can ignore a tap on the entrance that was
    /// already chosen.
    /// </summary>
    private long? _preSelectedEntranceId;

    [ObservableProperty]
    private Area _area;

    [ObservableProperty]
    private Entrance _selectedEntrance;

    [ObservableProperty]
    private ObservableCollection<Entrance> _entrances;

    public EntranceSelectorViewModel(
        IMediator mediator,
        IAreaConfigurationService areaConfigurationService,
        IPopupManager popupManager,
        ILogger<AreaSelectorViewModel> logger
    ) : base(popupManager, logger)
    {
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _areaConfigurationService = areaConfigurationService ?? throw new ArgumentNullException(nameof(areaConfigurationService));
    }

    protected override bool CanReInitialize => true;

    protected override async Task HandleInitializeAsync(EntranceSelectorViewModelInitArgs args, CancellationToken cancellationToken = default)
    {
        _preSelectedEntranceId = args.EntranceId;
        // Cleared first because the page can be re-initialized, so a previous run's selection
        // cannot survive when the new id matches nothing.
        SelectedEntrance = null;

        // Load area
        Area = await _areaConfigurationService.GetAreaAsync(args.AreaId, cancellationToken);

        // Load entrances
        var entrances = await _areaConfigurationService.GetEntrancesAsync(args.AreaId, cancellationToken);
        // A null result becomes an empty collection, so the view and the lookup below always work
        // on a list.
        Entrances = new ObservableCollection<Entrance>(entrances ?? new List<Entrance>());

        // If there's a pre-selected entrance, select it
        if (_preSelectedEntranceId.HasValue)
        {
            // If no entrance has this id, SelectedEntrance stays null.
            var entrance = Entrances.FirstOrDefault(x => x.Id == _preSelectedEntranceId.Value);
            if (entrance is object)
            {
                SelectedEntrance = entrance;
            }
        }
    }

    [RelayCommand]
    private async Task SelectEntrance(Entrance entrance)
    {
        // With pre-selected id 5, tapping entrance 5 publishes nothing and tapping entrance 7
        // publishes 7; a null item is also ignored.
        if (entrance is object && entrance.Id != _preSelectedEntranceId)
        {
            await _mediator.Publish(new EntranceSelectionViewBackRequested(entrance));
        }
    }

    [RelayCommand]
    private async Task DeselectAll()
    {
        // A null entrance tells the handler to clear the selection.
        await _mediator.Publish(new EntranceSelectionViewBackRequested(null));
    }
}
