/*
 * Tests the download flow on a signed-in app: each test runs view-model commands through
 * Device.Do, taps shown texts, waits on shell routes and then checks the view models or the rows
 * the app wrote to its database. Searches are pushed over the selection page, so their routes are
 * matched by suffix, and a choice made on a child page such as the promoter search flows back to
 * the page that opened it. Each test owns its RunningApp in a using declaration, and
 * Steps.Downloaded starts from events that are already downloaded.
 */
using AccessControl.ViewModels.DownloadItemSelection;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using Microsoft.EntityFrameworkCore;

namespace AccessControl.Tests;

/// <summary>Choose, download, inspect and remove events.</summary>
public class DownloadTests
{
    [Fact]
    public void EventSearchFiltersByTermDatesAndPromoterAndAddsTheChosenEvents()
    {
        using var app = RunningApp.SignedIn();
        // The search is opened through the selection page's command, and the route check below
        // matches only its last segment because the search is pushed on top of the selection
        // route.
        app.Device.Do(() => app.ViewModel<DownloadItemSelectionViewModel>().AddEventsCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/EventSearch"));
        var search = app.ViewModel<EventSearchViewModel>();
        // The end date is changed only once the search reports Initialized, so the test's filter
        // is not applied before the page has loaded.
        app.WaitFor(() => search.Initialized);
        app.Device.Do(() => search.End = new DateTime(2026, 12, 28));
        // With the earlier end date only one event is in range. Widening the date below brings in
        // a second, so the expected count goes from 1 to 2.
        app.WaitFor(() => search.Events.Select(e => e.EventName).SequenceEqual(["Winter Concert"]));

        app.Device.Do(() => search.End = new DateTime(2027, 1, 31));
        app.WaitFor(() => search.Events.Count == 2);

        // The promoter is chosen on a page of its own, which hands the choice back to the event
        // search.
        app.Device.Do(() => search.SelectPromoterCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/PromoterSearch"));
        // Tap returns false while nothing shows the text, so running it under WaitFor keeps trying
        // until the promoter list has filled.
        app.WaitFor(() => app.Device.Tap("Blue Door"));
        // The test waits for the return to the event search, its IsActive and the chosen promoter
        // together, so the next step acts on the page only after it has taken the promoter back.
        app.WaitFor(() => app.Route.EndsWith("/EventSearch") && search.IsActive && search.SelectedPromoter.Name == "Blue Door");
        // The end date is assigned again after the promoter returns, and the wait below then
        // expects only that promoter's event.
        app.Device.Do(() => search.End = new DateTime(2027, 1, 31));
        app.WaitFor(() => search.Events.Select(e => e.EventName).SequenceEqual(["New Year Gala"]));

        // A tap on the row text selects the event, and "Add" then sends the selection back to the
        // selection page.
        app.Device.Tap("New Year Gala");
        app.Device.Tap("Add");

        // The selection page is an absolute route, so it is compared whole rather than by suffix.
        app.WaitFor(() => app.Route == "//DownloadItemSelection");
        var selection = app.ViewModel<DownloadItemSelectionViewModel>();
        app.WaitFor(() => selection.Items.OfType<EventSelectionItemViewModel>().Select(e => e.EventName).SequenceEqual(["New Year Gala"]));
    }

    [Fact]
    public void AreaConfigurationSearchAddsOneInsteadOfEvents()
    {
        using var app = RunningApp.SignedIn();
        var selection = app.ViewModel<DownloadItemSelectionViewModel>();
        // The area configuration search is only offered after the selection page enables it.
        app.WaitFor(() => selection.IsAreaConfigurationEnabled);

        app.Device.Do(() => selection.AddAreaConfigurationCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/AreaConfigurationSearch"));
        app.WaitFor(() => app.Device.Tap("City Hall doors"));
        Assert.Contains("Total:", app.Screen());
        // The "{0}" check makes sure that the total line on the screen had its value filled into
        // the format text.
        Assert.DoesNotContain("{0}", app.Screen());
        app.Device.Tap("Add to download");

        app.WaitFor(() => app.Route == "//DownloadItemSelection" && selection.Items.OfType<AreaConfigurationSelectionItemViewModel>().Any());
        Assert.Equal("City Hall doors", selection.Items.OfType<AreaConfigurationSelectionItemViewModel>().Single().Name);
    }

    [Fact]
    public void ConfigurationCodeAppliesTheDeviceSettingsAndOpensTheDownloadOfItsShows()
    {
        using var app = RunningApp.SignedIn();
        var selection = app.ViewModel<DownloadItemSelectionViewModel>();

        // The configuration code is passed as the JSON text a scan would deliver, naming a device
        // configuration by its id.
        app.Device.Do(() => selection.ProcessConfigurationScanCommand.Execute("{\"deviceConfigurationId\":\"6f1c2d3e-4b5a-4c6d-8e9f-0a1b2c3d4e5f\"}"));

        app.WaitFor(() => app.Route.EndsWith("/EventDownload"));
        var download = app.ViewModel<EventDownloadViewModel>();
        // The page fills its list and the settings are stored while it opens.
        app.WaitFor(() => download.Events.Count == 1 && download.Events[0].Title == "Winter Concert");
        // The device name lands in the app's store, and the sync rate below lands in the database.
        // Both are awaited because they are stored while the page opens.
        app.WaitFor(() => app.Store.Devices.Single().Name == "North door scanner");
        app.WaitFor(() => app.Database().UserConfigurations.Single().RemoteSyncRate == 2);
    }

    [Fact]
    public void EventDetailsShowTheSelectedEvent()
    {
        using var app = RunningApp.SignedIn();
        app.AddEvents("Winter Concert");
        var item = app.ViewModel<DownloadItemSelectionViewModel>().Items.OfType<EventSelectionItemViewModel>().Single();

        app.Device.Do(() => item.OpenEventDetails.Execute(null));

        app.WaitFor(() => app.Route.EndsWith("/EventDetails"));
        var details = app.ViewModel<EventDetailsViewModel>();
        app.WaitFor(() => details.EventName == "Winter Concert");
        Assert.Contains("City Hall", app.Screen());
    }

    [Fact]
    public void DownloadInstallsTheEventsTicketsOrdersBarcodesResetOptionsAndScans()
    {
        using var app = Steps.Downloaded("Winter Concert");

        using var db = app.Database();
        var barcodes = db.Barcodes.Include(b => b.Order).Include(b => b.ImportedOrder).Include(b => b.BarcodeResetOptions).ToList();
        // Order() sorts the codes, so the comparison does not depend on the order in which the
        // database returns rows.
        Assert.Equal(["7000001", "7000002", "7000003", "7000009", "X700001"], barcodes.Select(b => b.Code).Order());
        // The Include calls above load the order, the imported order and the reset options.
        // Without them EF Core leaves these navigations unloaded unless lazy loading is set up.
        Assert.Equal("Lee", barcodes.Single(b => b.Code == "7000001").Order.LastName);
        Assert.Equal("PartnerShop", barcodes.Single(b => b.Code == "X700001").ImportedOrder.Source);
        Assert.NotNull(barcodes.Single(b => b.Code == "7000009").BarcodeResetOptions);
        Assert.Equal(3, db.TicketTypes.Count());
        Assert.Equal(2, db.Scans.Count());
        Assert.Equal("Winter Concert", db.Events.Single().Name);
    }

    [Fact]
    public void AreaConfigurationDownloadInstallsItsAreasEntrancesAndRestrictions()
    {
        using var app = RunningApp.SignedIn();
        var selection = app.ViewModel<DownloadItemSelectionViewModel>();
        // The area configuration is added directly as a list item with the Id and Name the test
        // gives, without going through the search.
        app.Device.Do(() => selection.AddToSelection(new AreaConfigurationListItem { Id = 300, Name = "City Hall doors" }));
        app.DownloadAndStartScanning();

        using var db = app.Database();
        Assert.Equal("Main hall", db.Areas.Single().Name);
        Assert.Equal(["North door", "VIP door"], db.Entrances.Select(e => e.Name).Order());
        Assert.Equal(3, db.EntranceRestrictions.Count());
        // Downloading the area configuration also brings in event 7.
        Assert.Equal(7, db.Events.Single().Id);
    }

    [Fact]
    public void RemoveOneEventAndClearAll()
    {
        using var app = Steps.Downloaded("Winter Concert", "New Year Gala");
        app.Device.Navigate("//DownloadItemSelection");
        var selection = app.ViewModel<DownloadItemSelectionViewModel>();
        app.WaitFor(() => selection.Items.Count == 2);

        // Removing one item also deletes its event from the database, so only event 7 remains.
        app.Device.Do(() => selection.Items.OfType<EventSelectionItemViewModel>().Single(e => e.EventName == "New Year Gala").Remove.Execute(null));
        app.WaitFor(() => selection.Items.Count == 1);
        using (var db = app.Database())
        {
            // The literal 7L gives the expected collection the same long element type as the Ids.
            Assert.Equal([7L], db.Events.Select(e => e.Id));
        }

        // Clear all empties the selection and removes the events and their barcodes from the
        // database.
        app.Device.Do(() => selection.ClearAllCommand.Execute(null));
        app.WaitFor(() => selection.Items.Count == 0);
        using (var db = app.Database())
        {
            Assert.Empty(db.Events);
            Assert.Empty(db.Barcodes);
        }
    }
}
