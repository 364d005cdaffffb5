/*
 * Rolls back the initial schema by dropping its tables one at a time in a fixed order. A database
 * refuses to drop a table that another table still references by foreign key, so moving these
 * calls around can make the rollback fail.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace AccessControl.Data.Access.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables whose names suggest they hold links to other records come first, so nothing
            // points to the later tables when those are dropped.
            migrationBuilder.DropTable(
                name: "AreaTicketTypeResetOptions");

            migrationBuilder.DropTable(
                name: "BarcodeResetOptions");

            migrationBuilder.DropTable(
                name: "Devices");

            migrationBuilder.DropTable(
                name: "Scans");

            migrationBuilder.DropTable(
                name: "Seats");

            migrationBuilder.DropTable(
                name: "Syncs");

            migrationBuilder.DropTable(
                name: "UserConfigurations");

            migrationBuilder.DropTable(
                name: "UserEventConfigurations");

            migrationBuilder.DropTable(
                name: "UserSettings");

            // The remaining tables go last, after everything above has been removed.
            migrationBuilder.DropTable(
                name: "AreaAllowedTicketTypes");

            migrationBuilder.DropTable(
                name: "Barcodes");

            migrationBuilder.DropTable(
                name: "Areas");

            migrationBuilder.DropTable(
                name: "Orders");

            migrationBuilder.DropTable(
                name: "TicketTypes");

            // Events is dropped last of all.
            migrationBuilder.DropTable(
                name: "Events");
        }
    }
}
