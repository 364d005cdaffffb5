/*
 * Keeps an area and entrance pair as the scan selection. When IsSelectionFromUserConfiguration is
 * set, SaveSelection writes each change to the logged-in user's configuration. Both setters save
 * on a real change, and moving to an area with a different Id also clears the entrance. Events
 * queries the area service for the current pair on every read. ReloadAsync runs the base scan-mode
 * reload first, then loads the configuration name and either clears the selection or restores it,
 * from the user configuration or by re-fetching the current Ids.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;

namespace AccessControl.ViewModels.Models;

using System;
using System.Threading;
using System.Threading.Tasks;

public class AreaScanConfiguration : ScanConfiguration
{
    private readonly IAreaConfigurationService _areaConfigurationService;

    private Area _area;

    private Entrance _entrance;

    public string? AreaConfigurationName { get; protected set; }

    public Area? Area
    {
        get => _area;
        set
        {
            // Captured before SetProperty so the Id comparison below sees the old area. For
            // example, moving from area 3 to area 5 clears the entrance, while a new instance of
            // area 3 keeps it.
            var oldAreaId = _area?.Id;

            if (SetProperty(ref _area, value))
            {
                SaveSelection();

                if (value?.Id != oldAreaId)
                {
                    Entrance = null;
                }
            }

            // Raised on every set, even when SetProperty found the value equal.
            OnPropertyChanged(nameof(AreaId));
            OnPropertyChanged(nameof(AreaName));
        }
    }

    public long? AreaId => _area?.Id;

    public string? AreaName => _area?.Name;

    public Entrance? Entrance
    {
        get => _entrance;
        set
        {
            if (SetProperty(ref _entrance, value))
            {
                SaveSelection();
            }

            OnPropertyChanged(nameof(EntranceId));
            OnPropertyChanged(nameof(EntranceName));
        }
    }

    public long? EntranceId => _entrance?.Id;

    public string? EntranceName => _entrance?.Name;

    public override bool IsPassOutAvailable => false;

    public IReadOnlyCollection<Event> Events
    {
        get
        {
            // Returns an empty list unless both Ids are set. Otherwise it blocks on the service on
            // every read, run off the calling thread so a read on the UI thread cannot deadlock.
            if (!AreaId.HasValue || !EntranceId.HasValue)
            {
                return new List<Event>();
            }
            
            var events = Task.Run(() => _areaConfigurationService.GetEventsAsync(AreaId.Value, EntranceId.Value, CancellationToken.None)).Result;

            return events;
        }
    }

    public AreaScanConfiguration(
        IAreaConfigurationService areaConfigurationService,
        IUserProvider userProvider,
        IUserConfigurationService userConfigurationService)
        : base(userProvider, userConfigurationService)
    {
        _areaConfigurationService = areaConfigurationService ?? throw new ArgumentNullException(nameof(areaConfigurationService));
    }

    public override async Task ReloadAsync(bool clearSelection = true)
    {
        await base.ReloadAsync(clearSelection);

        var areaConfiguration =
            await _areaConfigurationService.GetAreaConfigurationAsync(CancellationToken.None);

        // A missing area configuration yields an empty name rather than null.
        AreaConfigurationName = areaConfiguration?.Name ?? string.Empty;

        if (clearSelection)
        {
            Area = null;
            Entrance = null;
            return;
        }

        if (IsSelectionFromUserConfiguration && UserId != null)
        {
            var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(UserId.Value, CancellationToken.None);

            // Area is set before Entrance because a change of area Id clears the entrance; the
            // reverse order would wipe the restored entrance.
            if (userConfiguration.SelectedAreaId != null)
            {
                var area = await _areaConfigurationService.GetAreaAsync(userConfiguration.SelectedAreaId.Value, CancellationToken.None);
                Area = area;
            }
            
            if (userConfiguration.SelectedEntranceId != null)
            {
                var entrance = await _areaConfigurationService.GetEntranceAsync(userConfiguration.SelectedEntranceId.Value, CancellationToken.None);
                Entrance = entrance;
            }
        }
        else
        {
            // Re-fetches the selected area by Id. If the lookup gives null, the area change clears
            // Entrance, so EntranceId is then null and the entrance branch below is skipped.
            if (AreaId.HasValue)
            {
                var area = await _areaConfigurationService.GetAreaAsync(AreaId.Value, CancellationToken.None);
                Area = area;
            }

            if (EntranceId.HasValue)
            {
                var entrance = await _areaConfigurationService.GetEntranceAsync(EntranceId.Value, CancellationToken.None);
                Entrance = entrance;
            }
        }
    }

    public override bool IsValid(bool reports = false)
    {
        // An entrance is needed only when reports is false. With Area set and Entrance null, this
        // returns false normally and true for reports.
        return Area != null && (reports || Entrance != null);
    }

    private void SaveSelection()
    {
        // Saves only when the selection belongs to the user configuration and a user is logged in.
        // Both Ids are written together, and the call blocks until the update finishes.
        if (IsSelectionFromUserConfiguration)
        {
            if (UserId != null)
            {
                _userConfigurationService
                    .UpdateUserConfigurationAsync(UserId.Value, config =>
                    {
                        config.SelectedAreaId = _area?.Id;
                        config.SelectedEntranceId = _entrance?.Id;
                    })
                    .ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }
    }
}
