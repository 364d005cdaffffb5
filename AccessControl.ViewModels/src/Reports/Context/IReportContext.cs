/*
 * Change-notifying report state that exposes the current ScanConfiguration, refreshed through
 * ReloadAsync.
 */
using System.ComponentModel;
using AccessControl.Core.Models;
using AccessControl.ViewModels.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AccessControl.ViewModels.Reports.Context;

public interface IReportContext : INotifyPropertyChanging, INotifyPropertyChanged
{
    ScanConfiguration ScanConfiguration { get; }

    Task ReloadAsync();
}
