/*
 * Backs an area picker page. Initialization loads every area from the area configuration service
 * into Areas and reselects the one whose id was passed in. The two commands publish
 * AreaSelectionViewBackRequested through the mediator, carrying either the chosen area or null.
 * The preselected id is kept between initialization and SelectArea, so picking the area that was
 * already selected publishes nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AccessControl.ViewModels.Abstractions;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.EventManagement;
using AccessControl.Data.Model;
using AccessControl.Core.Services.Interfaces;

namespace AccessControl.ViewModels.EventManagement;

public class AreaSelectorViewModelInitArgs
{
    public AreaSelectorViewModelInitArgs(long? areaId)
    {
        AreaId = areaId;
    }

    public long? AreaId { get; }
}

public partial class AreaSelectorViewModel : PageViewModel<AreaSelectorViewModelInitArgs>
{
    private readonly IMediator _mediator;
    private readonly IAreaConfigurationService _areaConfigurationService;
    private long? _preSelectedAreaId;

    public AreaSelectorViewModel(IMediator mediator,
        IAreaConfigurationService areaConfigurationService,
        IPopupManager popupManager,
        ILogger<AreaSelectorViewModel> logger) : base(popupManager, logger)
    {
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _areaConfigurationService = areaConfigurationService ?? throw new ArgumentNullException(nameof(areaConfigurationService));
    }

    protected override bool CanReInitialize => true;

    [ObservableProperty]
    private Area? _selectedArea;

    [ObservableProperty]
    private ObservableCollection<Area> _areas;

    protected override async Task HandleInitializeAsync(AreaSelectorViewModelInitArgs args, CancellationToken cancellationToken = default)
    {
        _preSelectedAreaId = args.AreaId;

        // Clearing first matters because CanReInitialize allows repeat initialization; otherwise a
        // selection from an earlier run would survive when the new id is null or not found.
        SelectedArea = null;

        var areaResults = await _areaConfigurationService.GetAreasAsync(cancellationToken);

        // A null result becomes an empty list, so Areas is never null after initialization.
        Areas = new ObservableCollection<Area>(areaResults ?? new());

        if (_preSelectedAreaId.HasValue)
        {
            var preSelectedArea = Areas.FirstOrDefault(x => x.Id == _preSelectedAreaId.Value);
            if (preSelectedArea is not null)
            {
                SelectedArea = preSelectedArea;
            }
        }
    }

    [RelayCommand]
    private async Task SelectArea(Area? area)
    {
        // Example: opened with area 7, tapping area 7 does nothing, while tapping area 9 publishes
        // area 9.
        if (area is not null && area.Id != _preSelectedAreaId)
        {
            await _mediator.Publish(new AreaSelectionViewBackRequested(area!));
        }
    }

    [RelayCommand]
    private async Task DeselectAll()
    {
        await _mediator.Publish(new AreaSelectionViewBackRequested(null));
    }
}
