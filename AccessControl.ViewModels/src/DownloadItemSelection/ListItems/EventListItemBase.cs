/*
 * Abstract base for event list rows: each annotated field becomes a generated public property that
 * raises change notifications, so derived rows inherit all of them.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AccessControl.ViewModels.DownloadItemSelection.ListItems;

public abstract partial class EventListItemBase : ObservableObject
{
    [ObservableProperty]
    private int _showCode;

    [ObservableProperty]
    private string? _eventName;

    [ObservableProperty]
    private string? _venue;

    [ObservableProperty]
    private DateTime _date;

    [ObservableProperty]
    private string? _promoterName;

    [ObservableProperty]
    private string? _venueTown;

    /// <summary>
    /// Nullable, so a missing venue number stays null instead of defaulting to zero.
    /// </summary>
    [ObservableProperty]
    private int? _venueNumber;

    [ObservableProperty]
    private TimeOnly _doorsOpen;

    protected EventListItemBase() : base()
    {
    }
}
