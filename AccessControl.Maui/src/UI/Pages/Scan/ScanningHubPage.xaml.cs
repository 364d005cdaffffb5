/*
 * Hosts the scanning hub screen. The constructor sends NFC tag data from NfcCReceiver into the
 * view model and binds it. Write-only properties forward navigation selections (events, area,
 * entrance, scan mode) to the view model's ScanSettings. OnAppearing checks camera permission each
 * time the page shows.
 */
using AccessControl.Data.Model;
using AccessControl.Maui.Infrastructure;
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Scan;
using Microsoft.Maui.ApplicationModel;
using DorvoTia.Scanning.Models;
using System;
using System.Collections.Generic;

namespace AccessControl.Maui.UI.Pages.Scan;

[QueryProperty(nameof(SelectedArea), nameof(SelectedArea))]
[QueryProperty(nameof(SelectedEntrance), nameof(SelectedEntrance))]
[QueryProperty(nameof(SelectedScanMode), nameof(SelectedScanMode))]
public partial class ScanningHubPage : ContentPage, IQueryAttributable
{
	public ScanningHubPage( ScanningHubViewModel viewModel )
	{
		InitializeComponent();

		// Each NFC read is written straight into TagData, so the view model gets tags without
		// going through the page.
		OnNfcDataReceive handler = (data) => viewModel.TagData = data;
		NfcCReceiver.SetOnRFidReceive(handler);

		BindingContext = viewModel ?? throw new ArgumentNullException( nameof(viewModel) );

		// Attach any standard PageLifeCycle implementations to the view model.
		this.AttachLifecycleToViewModel(viewModel);
	}

	protected override async void OnAppearing()
    {
        base.OnAppearing();

        // The request's result is not checked, so the page stays open whether or not access is
        // granted.
        if ( await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted )
            await Permissions.RequestAsync<Permissions.Camera>();
    }

    public IReadOnlyCollection<Event> SelectedEvents
    {
        set
        {
            // If BindingContext is not yet a ScanningHubViewModel, the assigned value is dropped.
            if ( BindingContext is ScanningHubViewModel viewModel )
            {
                viewModel.ScanSettings.ChangeToEvents( value );
            }
        }
    }

    public Area SelectedArea
    {
        set
        {
            if ( BindingContext is ScanningHubViewModel viewModel )
            {
                viewModel.ScanSettings.ChangeToArea( value );
            }
        }
    }

    public Entrance SelectedEntrance
    {
        set
        {
            if ( BindingContext is ScanningHubViewModel viewModel )
            {
                viewModel.ScanSettings.ChangeToEntrance( value );
            }
        }
    }

    public ScanMode SelectedScanMode
    {
        set
        {
            if ( BindingContext is ScanningHubViewModel viewModel )
            {
                viewModel.ScanSettings.ChangeToSelectedScanMode( value );
            }
        }
    }

    public void ApplyQueryAttributes( IDictionary<string, object> query )
    {
        // A missing key leaves value null, and the as cast also turns a value of another type into
        // null, so ChangeToEvents can receive null.
        query.TryGetValue( "SelectedEvents", out object value );
        SelectedEvents = value as IReadOnlyCollection<Event>;
    }
}
