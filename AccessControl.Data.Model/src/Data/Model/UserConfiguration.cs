/*
 * Per-user device settings; nullable members may be left unset, while ScanMode and ScanModeLocked
 * always hold a value.
 */
using DorvoTia.Scanning.Models;

namespace AccessControl.Data.Model;

public class UserConfiguration
{
    public int Id { get; set; }

    public long AssignedDeviceId { get; set; }

    public int UserId { get; set; }

    public string? LanguageCode { get; set; }

    public int? RemoteSyncRate { get; set; }

    public int? EventConfigurationSyncRate { get; set; }

    public int? MaxBarcodeCharacters { get; set; }

    public bool? UseFrontCamera { get; set; }

    public bool? UseNfc { get; set; }

    /// <summary>
    /// Nullable, so an unset theme differs from ApplicationTheme.Unspecified.
    /// </summary>
    public ApplicationTheme? ApplicationTheme { get; set; }

    public bool ScanModeLocked { get; set; }

    public ScanMode ScanMode { get; set; }

    /// <summary>
    /// Selected area and entrance are plain ids, with no object references here.
    /// </summary>
    public long? SelectedAreaId { get; set; }

    public long? SelectedEntranceId { get; set; }

    public string? PassCode { get; set; }
}
