/*
 * Runs a four-digit keypad screen that locks or unlocks scan mode for the current user. On
 * activation it reads the user's configuration and starts in Unlock mode if scan mode is locked,
 * otherwise in CreatePasscode mode. Digit and backspace commands edit Passcode, and each change
 * re-runs the passcode handler, which acts only once four digits are present. In create mode the
 * first entry is held for confirmation; a matching re-entry saves the passcode, sets the lock flag
 * and publishes AppLocked. In unlock mode a match with the saved passcode clears both and
 * publishes AppUnlocked.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.Models;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.Scanning;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using MediatR;

using Microsoft.Extensions.Logging;

namespace AccessControl.ViewModels.Scan;

public sealed partial class LockViewModel : PageViewModel<Empty>
{
    private readonly IAppSettingsService _appSettingsService;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly IMediator _mediator;

    [ObservableProperty]
    private LockMode _mode;
    /// <summary>
    /// Holds the first entry between CreatePasscode and ReenterPasscode; it is cleared whenever
    /// activation enters create mode.
    /// </summary>
    private string _passcodeToConfirm;

    [ObservableProperty]
    private string _passcode = string.Empty;
    async partial void OnPasscodeChanged(string value)
    {
        // Mimics previous functionality on the MobileScanner (Fragment_SettingsLockApp)
        // 4 digits are required to perform any of the below actions
        if (value.Length < 4)
        {
            // Clearing Passcode elsewhere re-enters this handler with an empty value and stops
            // here, so resets never trigger an action.
            return;
        }

        var user = await _appSettingsService.GetUserAsync();
        var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(user.Id);

        if (Mode == LockMode.CreatePasscode)
        {
            // The first entry is stored before Passcode is cleared, and that clear comes back
            // through this handler harmlessly.
            _passcodeToConfirm = Passcode;
            Passcode = string.Empty;
            Mode = LockMode.ReenterPasscode;

            return;
        }

        if (Mode == LockMode.ReenterPasscode)
        {
            await LockAsync(user);

            return;
        }

        if (Mode == LockMode.Unlock)
        {
            await UnlockAsync(userConfiguration, user);

            return;
        }
    }

    public LockViewModel(IPopupManager popupManager, IAppSettingsService appSettingsService, IUserConfigurationService userConfigurationService, IMediator mediator, ILogger<LockViewModel> logger) : base(popupManager, logger)
    {
        _appSettingsService = appSettingsService;
        _userConfigurationService = userConfigurationService;
        _mediator = mediator;
    }

    protected override async void HandleActivate()
    {
        base.HandleActivate();

        var user = await _appSettingsService.GetUserAsync();
        var userConfiguration = await _userConfigurationService.GetUserConfigurationAsync(user.Id);

        Passcode = string.Empty;

        // A missing configuration is treated as unlocked, so the screen offers to create a
        // passcode.
        if (userConfiguration?.ScanModeLocked ?? false)
        {
            Mode = LockMode.Unlock;

            return;
        }
        
        Mode = LockMode.CreatePasscode;
        _passcodeToConfirm = string.Empty;
    }

    protected override Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default) => Task.CompletedTask;

    [RelayCommand]
    private Task BackspaceAsync()
    {
        if (Passcode.Length > 0)
        {
            // Drops the last character, e.g. "123" becomes "12"; an empty entry is left unchanged.
            Passcode = Passcode[..^1];
        }

        return Task.CompletedTask;
    }

    [RelayCommand]
    private Task EnterDigitAsync(string digit)
    {
        // Entry is capped at four digits, so the fourth digit is what triggers the handler; extra
        // taps are ignored until the entry is shortened or cleared.
        if (Passcode.Length < 4)
        {
            Passcode += digit;
        }

        return Task.CompletedTask;
    }

    private async Task UnlockAsync(UserConfiguration config, User user)
    {
        // With a null configuration the comparison is against null, which a four-digit entry never
        // matches, so unlocking fails.
        if (Passcode == config?.PassCode)
        {
            // Unlocking removes the stored passcode as well as the lock flag, so the next lock
            // must create a new one.
            await _userConfigurationService.UpdateUserConfigurationAsync(user.Id, uc =>
            {
                uc.PassCode = null;
                uc.ScanModeLocked = false;
            });

            await _mediator.Publish(new AppUnlocked());

            await PopupManager.AlertAsync(Resources.Scanning.ScanningHub.Label_ScanLock_Result_CorrectPasscodeTitle, Resources.Scanning.ScanningHub.Label_ScanLock_Result_CorrectPasscodeMessage);

            return;
        }

        await PopupManager.AlertAsync(Resources.Scanning.ScanningHub.Label_ScanLock_Result_IncorrectPasscodeTitle, Resources.Scanning.ScanningHub.Label_ScanLock_Result_IncorrectPasscodeMessage);
        Passcode = string.Empty;
    }

    private async Task LockAsync(User user)
    {
        // The confirmation is compared with the first entry kept when the mode switched to
        // ReenterPasscode.
        if (Passcode == _passcodeToConfirm)
        {
            // Saving UserConfiguration
            await _userConfigurationService.UpdateUserConfigurationAsync(user.Id, uc =>
            {
                uc.PassCode = Passcode;
                uc.ScanModeLocked = true;
            });

            await _mediator.Publish(new AppLocked());

            await PopupManager.AlertAsync(Resources.Scanning.ScanningHub.Label_ScanLock_Result_LockedTitle, Resources.Scanning.ScanningHub.Label_ScanLock_Result_LockedMessage);

            return;
        }

        // On a mismatch only the current entry is cleared and the mode stays ReenterPasscode, so
        // the user retries the confirmation against the same first entry.
        await PopupManager.AlertAsync(Resources.Scanning.ScanningHub.Label_ScanLock_Result_PasscodesDontMatchTitle, Resources.Scanning.ScanningHub.Label_ScanLock_Result_PasscodesDontMatchMessage);
        Passcode = string.Empty;
    }
}
