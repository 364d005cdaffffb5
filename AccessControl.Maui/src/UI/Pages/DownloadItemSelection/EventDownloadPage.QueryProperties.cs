/*
 * Takes the events and an optional area configuration id from navigation query parameters and
 * combines them into the init arguments for the download view model.
 */
using AccessControl.ViewModels.DownloadItemSelection;
using AccessControl.ViewModels.DownloadItemSelection.Model;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using System.Collections.Generic;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

/// <summary>
/// This page is shown if an event or some event areas have to be downloaded.
/// </summary>
[QueryProperty(nameof(Events), "Events")]
[QueryProperty(navigationParameterName: "AreaConfigurationId", propertyName: nameof(AreaConfigurationId))]
public partial class EventDownloadPage : ContentPage
{
    /// <summary>
    /// Set from the "Events" navigation parameter and passed unchanged to both init-argument
    /// constructors.
    /// </summary>
    public List<EventHeader> Events { get; set; }

    public long AreaConfigurationId { get; set; }

    private DownloadViewModelInitArgs GetInitArgs()
    {
        // Only a positive id selects the area-specific constructor, with the id cast to int. Zero,
        // the default when no id is passed, or a negative value uses the events-only constructor.
        return 0 < (AreaConfigurationId) ?
            new DownloadViewModelInitArgs((int)AreaConfigurationId, Events) :
            new DownloadViewModelInitArgs(Events);
    }
}
