/*
 * Bindable id and nullable name; the toolkit generates public properties that raise change
 * notifications when set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AccessControl.ViewModels.DownloadItemSelection.ListItems;

public partial class AreaConfigurationSelectionItemViewModel : ObservableObject
{
    [ObservableProperty]
    private long _id;
    [ObservableProperty]
    private string? _name;
}
