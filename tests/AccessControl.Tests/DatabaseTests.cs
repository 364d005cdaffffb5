/*
 * Checks that applying the migrations to a new SQLite file gives a schema that stores an event
 * with its ticket type, a barcode with its order, reset options and scan, and both kinds of user
 * configuration, and that they read back through their navigations. Rows are written in one
 * context and read in a second one, so the values come from the file and not from the first
 * context's tracker. The file is removed at the end even when an assertion fails.
 */
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using DorvoTia.Scanning.Models;
using Microsoft.EntityFrameworkCore;

namespace AccessControl.Tests;

public class DatabaseTests
{
    [Fact]
    public async Task MigratedDatabaseStoresAnEventWithItsTickets()
    {
        // A new GUID in the file name gives each run its own database file in the temp folder.
        var file = Path.Combine(Path.GetTempPath(), $"ac-{Guid.NewGuid():N}.db");
        var options = new DbContextOptionsBuilder<AppDbContext>().UseSqlite($"Filename={file}").Options;
        try
        {
            await using (var db = new AppDbContext(options))
            {
                await db.Database.MigrateAsync();
                var order = new Order { OrderId = 500, FirstName = "Ann", LastName = "Lee" };
                db.Events.Add(new Event
                {
                    Id = 7, Name = "Show", Currency = "GBP", StartDate = new DateTime(2026, 12, 24),
                    TicketTypes = [new TicketType { Id = "A", Narrative = "Adult" }],
                });
                db.Barcodes.Add(new Barcode
                {
                    Id = 1, Code = "111", EventId = 7, TicketTypeId = "A", Order = order, IsEnabled = true, IsValid = true,
                    BarcodeResetOptions = new BarcodeResetOptions { From = DateTime.Today, IncrementAmount = 1, IncrementType = IncrementType.SET_TO },
                    Scans = [new Scan { BarcodeMatched = "111", EventId = 7, DeviceDisplay = "d", ScanResultType = "success", ScanType = "pass_in" }],
                });
                db.UserConfigurations.Add(new UserConfiguration { UserId = 1, ScanMode = ScanMode.PassOut });
                db.UserEventConfigurations.Add(new UserEventConfiguration { EventId = 7 });
                await db.SaveChangesAsync();
            }

            // A fresh context starts with an empty change tracker, so the includes below must load
            // every related row from the file.
            await using (var db = new AppDbContext(options))
            {
                // An empty list means MigrateAsync applied every migration the context knows of.
                Assert.Empty(await db.Database.GetPendingMigrationsAsync());
                var barcode = await db.Barcodes.Include(b => b.Event).Include(b => b.TicketType).Include(b => b.Order)
                    .Include(b => b.BarcodeResetOptions).Include(b => b.Scans).SingleAsync(b => b.Code == "111");
                Assert.Equal(("Show", "Adult", 500), (barcode.Event.Name, barcode.TicketType.Narrative, barcode.Order.OrderId));
                Assert.Equal(IncrementType.SET_TO, barcode.BarcodeResetOptions.IncrementType);
                Assert.Single(barcode.Scans);
                Assert.Equal(ScanMode.PassOut, (await db.UserConfigurations.SingleAsync()).ScanMode);
                // TicketTypeIds was never set, so reading back null shows the column accepts and
                // keeps a missing value.
                Assert.Null((await db.UserEventConfigurations.SingleAsync()).TicketTypeIds);
            }
        }
        finally
        {
            // Microsoft.Data.Sqlite pools connections and keeps the file open; clearing the pools
            // first closes it so the delete is not refused on platforms that lock open files.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            File.Delete(file);
        }
    }
}
