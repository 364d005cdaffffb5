/*
 * Stores one user's app settings as a single row in UserConfigurations. GetUserConfigurationAsync
 * reads that row without tracking it and fills unset values with defaults from UserOptions. These
 * defaults are returned but not saved. SetupUserConfigurationAsync runs after login. It keeps one
 * row by replacing the stored row when a different user signs in, or by updating the device id
 * when the same user signs in again. The update methods load the user's tracked row, apply a
 * change delegate and save it. Save failures are logged and returned as a failed Result carrying
 * UserConfiguration_UnableToSave.
 */
using AccessControl.Core.Options;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using AccessControl.Resources.Services;
using Error = AccessControl.Resources.Services.Error;
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using DorvoTia.Scanning.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AccessControl.Core.Services;

public class UserConfigurationService : IUserConfigurationService
{
    private readonly AppDbContext _appDbContext;
    private readonly IOptions<UserOptions> _userOptions;
    private readonly ILogger<UserEventConfigurationService> _logger;

    public UserConfigurationService(AppDbContext appDbContext, IOptions<UserOptions> userOptions,
        ILogger<UserEventConfigurationService> logger)
    {
        _appDbContext = appDbContext ?? throw new ArgumentNullException(nameof(appDbContext));
        _userOptions = userOptions ?? throw new ArgumentNullException(nameof(userOptions));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<UserConfiguration> GetUserConfigurationAsync(int userId,
        CancellationToken cancellationToken = default)
    {
        // Read without tracking, so the defaults filled in below never reach the database by
        // accident.
        UserConfiguration? userConfiguration = await _appDbContext.UserConfigurations.AsNoTracking()
            .FirstOrDefaultAsync(lc => lc.UserId == userId, cancellationToken);

        // A user with no stored row gets a new, unsaved object that carries only the UserId.
        userConfiguration ??= new UserConfiguration
        {
            UserId = userId
        };

        // Only null settings take defaults, and stored values are kept. For example, a null
        // RemoteSyncRate becomes DefaultRemoteSyncRate.
        userConfiguration.UseFrontCamera ??= false;
        userConfiguration.UseNfc ??= false;
        userConfiguration.RemoteSyncRate ??= _userOptions.Value.DefaultRemoteSyncRate;
        userConfiguration.EventConfigurationSyncRate ??= _userOptions.Value.DefaultEventConfigurationSyncRate;
        userConfiguration.MaxBarcodeCharacters ??= _userOptions.Value.DefaultMaxBarcodeCharacters;

        return userConfiguration;
    }

    public async Task<Result<UserConfiguration>> SetupUserConfigurationAsync(int userId, long assignedDeviceId,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // No user filter is applied because at most one row is expected. If there are two or
            // more rows, SingleOrDefault throws, and the catch turns that into a failure result.
            UserConfiguration? existingUserConfiguration = _appDbContext.UserConfigurations.SingleOrDefault();
            if (existingUserConfiguration is not null)
            {
                if (existingUserConfiguration.UserId != userId)
                {
                    // They are not the same user, so replace the stored configuration with a new one.
                    _appDbContext.UserConfigurations.Remove(existingUserConfiguration);
                    // The removal and the new row's insert are staged together and committed by
                    // the single SaveChanges that follows.
                    await SetupForNewUser(userId, assignedDeviceId, cancellationToken);
                }
                else
                    existingUserConfiguration.AssignedDeviceId = assignedDeviceId;
            }
            else
                await SetupForNewUser(userId, assignedDeviceId, cancellationToken);

            await _appDbContext.SaveChangesAsync(cancellationToken);

            return Result.Ok();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unable to add user configuration");
            return Result.Fail(Error.UserConfiguration_UnableToSave);
        }
    }

    public async Task<Result<UserConfiguration>> UpdateUserConfigurationAsync(int userId,
        Action<UserConfiguration> change, CancellationToken cancellationToken = default)
    {
        try
        {
            // The row is loaded with tracking, so whatever the delegate changes is written by
            // SaveChanges.
            UserConfiguration? existingUserConfiguration = _appDbContext.UserConfigurations
                .SingleOrDefault(lc => lc.UserId == userId);

            // The exception is caught below, so a missing row produces a logged failure result
            // rather than a throw.
            if (existingUserConfiguration is null)
                throw new Exception("Can only add a user configuration post login");

            // Exceptions raised inside the caller's delegate are caught and reported the same way.
            change(existingUserConfiguration);

            await _appDbContext.SaveChangesAsync(cancellationToken);

            return Result.Ok(existingUserConfiguration);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unable to save user configuration");
            return Result.Fail(Error.UserConfiguration_UnableToSave);
        }
    }

    public Task<Result<UserConfiguration>> UpdateUserConfigurationAsync(int userId,
        string? languageCode = null,
        int? remoteSyncRate = null,
        int? eventConfigurationSyncRate = null,
        int? maxBarcodeCharacters = null,
        bool? useFrontCamera = null,
        ScanMode? scanMode = null,
        long? selectedAreaId = null,
        long? selectedEntranceId = null,
        bool? useNfc = null,
        ApplicationTheme? applicationTheme = null,
        CancellationToken cancellationToken = default)
    {
        // Only non-null arguments overwrite stored values, so null means "leave unchanged" and
        // this overload cannot clear a setting. For example, passing only useNfc: true changes
        // UseNfc alone.
        return UpdateUserConfigurationAsync(userId, existingUserConfiguration =>
        {
            if (languageCode is not null) existingUserConfiguration.LanguageCode = languageCode;
            if (remoteSyncRate is not null) existingUserConfiguration.RemoteSyncRate = remoteSyncRate;
            if (eventConfigurationSyncRate is not null)
                existingUserConfiguration.EventConfigurationSyncRate = eventConfigurationSyncRate.Value;
            if (maxBarcodeCharacters is not null)
                existingUserConfiguration.MaxBarcodeCharacters = maxBarcodeCharacters;
            if (useFrontCamera is not null)
                existingUserConfiguration.UseFrontCamera = useFrontCamera;
            if (scanMode is not null)
                existingUserConfiguration.ScanMode = scanMode;
            if (selectedAreaId is not null)
                existingUserConfiguration.SelectedAreaId = selectedAreaId;
            if (selectedEntranceId is not null)
                existingUserConfiguration.SelectedEntranceId = selectedEntranceId;
            if (useNfc is not null)
                existingUserConfiguration.UseNfc = useNfc;
            if (applicationTheme is not null)
                existingUserConfiguration.ApplicationTheme = applicationTheme;
        }, cancellationToken);
    }

    /// <summary>
    /// Only stages the insert, so the caller must call SaveChanges. Settings other than the user
    /// and device ids stay null until a read fills them with defaults.
    /// </summary>
    private async Task SetupForNewUser(int userId, long assignedDeviceId,
        CancellationToken cancellationToken = default)
    {
        UserConfiguration userConfiguration = new()
        {
            UserId = userId,
            AssignedDeviceId = assignedDeviceId
        };
        await _appDbContext.UserConfigurations.AddAsync(userConfiguration, cancellationToken);
    }
}
