/*
 * Extends the event list item with a downloaded flag that raises change notifications and with two
 * init-only commands, one for opening event details and one for removal.
 */
using AccessControl.Resources.Download;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;

namespace AccessControl.ViewModels.DownloadItemSelection.ListItems;

public partial class EventSelectionItemViewModel : EventListItemBase
{
    [ObservableProperty]
    private bool _isDownloaded;

    public RelayCommand OpenEventDetails { get; init; }

    public RelayCommand Remove { get; init; }
}
