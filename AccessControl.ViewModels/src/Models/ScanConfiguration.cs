/*
 * Base for scan selections. It owns the scan mode, saves each change to the logged-in user's
 * configuration, and restores the mode in ReloadAsync, which the derived reloads await first.
 * CanConvert and TryConvert test the runtime type against a given subclass.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Models;

public abstract class ScanConfiguration : ObservableObject
{
    private readonly IUserProvider _userProvider;

    protected readonly IUserConfigurationService _userConfigurationService;

    private ScanMode _scanMode = ScanMode.PassIn;

    public ScanConfiguration(
        IUserProvider userProvider,
        IUserConfigurationService userConfigurationService)
    {
        _userConfigurationService = userConfigurationService ?? throw new ArgumentNullException(nameof(userConfigurationService));
        _userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
    }

    public abstract bool IsPassOutAvailable { get; }

    public abstract bool IsValid(bool reports = false);

    /// <summary>
    /// Read from the provider on each access. A null Id makes both scan-mode saving and the reload
    /// skip the user configuration.
    /// </summary>
    protected int? UserId => _userProvider.LoggedInUser.Id;

    public ScanMode ScanMode
    {
        get => _scanMode;
        set
        {
            if (SetProperty(ref _scanMode, value))
            {
                if (UserId != null)
                {
                    // Blocks until the update completes, so the setter returns only after saving.
                    _userConfigurationService.UpdateUserConfigurationAsync(UserId.Value, config => config.ScanMode = _scanMode)
                        .ConfigureAwait(false).GetAwaiter().GetResult();
                }
            }

            OnPropertyChanged(nameof(ScanMode));
        }
    }

    public bool IsSelectionFromUserConfiguration { get; set; }

    public virtual async Task ReloadAsync(bool clearSelection = true)
    {
        if (UserId == null)
        {
            return;
        }
        
        var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(UserId.Value, CancellationToken.None);
        if (userConfiguration.ScanMode != null)
        {
            // Assigns the field, not the property, so restoring the mode does not write it back to
            // the user configuration.
            _scanMode = userConfiguration.ScanMode;
            OnPropertyChanged(nameof(ScanMode));
        }
    }

    public bool CanConvert<T>() where T : ScanConfiguration => this is T;

    public bool TryConvert<T>(out T result) where T : ScanConfiguration
    {
        if (this is T t)
        {
            result = t;
            return true;
        }

        // On failure the out value is null.
        result = default;
        return false;
    }
}
