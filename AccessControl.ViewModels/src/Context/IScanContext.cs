/*
 * Change-notifying shared scanning state: flags for listening to an external scanner and for which
 * section is shown, plus the current ScanConfiguration, refreshed by ReloadAsync.
 */
using System.ComponentModel;
using AccessControl.ViewModels.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AccessControl.ViewModels.Context;

public interface IScanContext : INotifyPropertyChanging, INotifyPropertyChanged
{
    bool ListenToExternalScanner { get; set; }
    bool IsDownloadItemSelection { get; set; }
    bool IsScanningSection { get; set; }
    ScanConfiguration ScanConfiguration { get; }
    Task ReloadAsync();
}
