#nullable disable

using AccessControl.Data.Access.DatabaseContext;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace AccessControl.Data.Access.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261213152926_Initial")]
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Tables without foreign keys come first, and each later table follows the tables it
            // references. SQLite has no boolean or date type, so bool columns are INTEGER 0 or 1,
            // and DateTime and TimeOnly columns are TEXT. Autoincrement keys use SQLite
            // AUTOINCREMENT, so ids of deleted rows are not handed out again.
            migrationBuilder.CreateTable(
                name: "AreaConfigurations",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    LastModifiedUnixTimeSeconds = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AreaConfigurations", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Devices",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    DorvoTiaDeviceNo = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Devices", x => x.Id);
                });

            // Id is the local key that Barcodes.OrderId points at. OrderId is a separate value
            // with a non-unique index, so the same order reference may occur on several rows.
            migrationBuilder.CreateTable(
                name: "Orders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    OrderId = table.Column<int>(type: "INTEGER", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    PostCode = table.Column<string>(type: "TEXT", nullable: true),
                    OrderDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    OrderAmount = table.Column<double>(type: "REAL", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Orders", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Syncs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServerSyncId = table.Column<long>(type: "INTEGER", nullable: false),
                    SyncDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastAddedTicketsCount = table.Column<int>(type: "INTEGER", nullable: false),
                    LastSyncedScansCount = table.Column<int>(type: "INTEGER", nullable: false),
                    LastSentScansCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Syncs", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "UserConfigurations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AssignedDeviceId = table.Column<long>(type: "INTEGER", nullable: false),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    LanguageCode = table.Column<string>(type: "TEXT", nullable: true),
                    RemoteSyncRate = table.Column<int>(type: "INTEGER", nullable: true),
                    EventConfigurationSyncRate = table.Column<int>(type: "INTEGER", nullable: true),
                    MaxBarcodeCharacters = table.Column<int>(type: "INTEGER", nullable: true),
                    UseFrontCamera = table.Column<bool>(type: "INTEGER", nullable: true),
                    UseNfc = table.Column<bool>(type: "INTEGER", nullable: true),
                    ApplicationTheme = table.Column<int>(type: "INTEGER", nullable: true),
                    ScanModeLocked = table.Column<bool>(type: "INTEGER", nullable: false),
                    ScanMode = table.Column<string>(type: "TEXT", nullable: true),
                    SelectedAreaId = table.Column<long>(type: "INTEGER", nullable: true),
                    SelectedEntranceId = table.Column<long>(type: "INTEGER", nullable: true),
                    PassCode = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserConfigurations", x => x.Id);
                });

            // EventId and TicketTypeIds have no foreign keys. Rows here are not removed with their
            // event, and the ids are not checked. All ticket type ids of a row share one TEXT
            // column.
            migrationBuilder.CreateTable(
                name: "UserEventConfigurations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EventId = table.Column<long>(type: "INTEGER", nullable: false),
                    TicketTypeIds = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserEventConfigurations", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "UserSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Token = table.Column<string>(type: "TEXT", nullable: true),
                    IdentityToken = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    EmailAddress = table.Column<string>(type: "TEXT", nullable: true),
                    TokenExpiration = table.Column<DateTime>(type: "TEXT", nullable: false),
                    RefreshToken = table.Column<string>(type: "TEXT", nullable: true),
                    IsSuperuser = table.Column<bool>(type: "INTEGER", nullable: false),
                    PartnerSites = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserSettings", x => x.Id);
                });

            // Deleting an area configuration deletes its areas. That in turn deletes their
            // entrances, the restrictions on those entrances, and scans that name those areas or
            // entrances.
            migrationBuilder.CreateTable(
                name: "Areas",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    AreaConfigurationId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Areas", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Areas_AreaConfigurations_AreaConfigurationId",
                        column: x => x.AreaConfigurationId,
                        principalTable: "AreaConfigurations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Events",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    DoorsOpen = table.Column<TimeOnly>(type: "TEXT", nullable: false),
                    Currency = table.Column<string>(type: "TEXT", nullable: true),
                    PromoterName = table.Column<string>(type: "TEXT", nullable: true),
                    VenueName = table.Column<string>(type: "TEXT", nullable: true),
                    VenueTown = table.Column<string>(type: "TEXT", nullable: true),
                    VenueNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    PassOutEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    VenueTimeZone = table.Column<string>(type: "TEXT", nullable: true),
                    AreaConfigurationId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Events", x => x.Id);
                    // Declared without a delete action, so while SQLite foreign keys are enforced,
                    // an area configuration still named by an event cannot be deleted. The column
                    // is nullable, so an event need not have one.
                    table.ForeignKey(
                        name: "FK_Events_AreaConfigurations_AreaConfigurationId",
                        column: x => x.AreaConfigurationId,
                        principalTable: "AreaConfigurations",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Entrances",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AreaId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Entrances", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Entrances_Areas_AreaId",
                        column: x => x.AreaId,
                        principalTable: "Areas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Id is a TEXT key unique over the whole table, not per event. EventId only links the
            // row to its event.
            migrationBuilder.CreateTable(
                name: "TicketTypes",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    EventId = table.Column<long>(type: "INTEGER", nullable: false),
                    Narrative = table.Column<string>(type: "TEXT", nullable: true),
                    Source = table.Column<string>(type: "TEXT", nullable: true),
                    FaceValue = table.Column<string>(type: "TEXT", nullable: true),
                    IsImported = table.Column<bool>(type: "INTEGER", nullable: false),
                    PassOutEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReentryEnabled = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TicketTypes", x => x.Id);
                    // Removing an event removes its ticket types, and through the cascades below
                    // its barcodes and restrictions.
                    table.ForeignKey(
                        name: "FK_TicketTypes_Events_EventId",
                        column: x => x.EventId,
                        principalTable: "Events",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Code is neither required nor unique, so the same code can appear under several
            // events. ImportedOrderId has no foreign key; the enforced link runs from
            // ImportedOrders.BarcodeId back to this table.
            migrationBuilder.CreateTable(
                name: "Barcodes",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Code = table.Column<string>(type: "TEXT", nullable: true),
                    EventId = table.Column<long>(type: "INTEGER", nullable: false),
                    TicketTypeId = table.Column<string>(type: "TEXT", nullable: true),
                    MaxScans = table.Column<int>(type: "INTEGER", nullable: true),
                    IsEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsValid = table.Column<bool>(type: "INTEGER", nullable: false),
                    SeeBarcodeType = table.Column<int>(type: "INTEGER", nullable: false),
                    OrderId = table.Column<int>(type: "INTEGER", nullable: true),
                    ImportedOrderId = table.Column<long>(type: "INTEGER", nullable: true),
                    HoldFlag = table.Column<string>(type: "TEXT", nullable: true),
                    IsSeated = table.Column<bool>(type: "INTEGER", nullable: false),
                    Block = table.Column<string>(type: "TEXT", nullable: true),
                    Row = table.Column<string>(type: "TEXT", nullable: true),
                    Seat = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // ImportedOrders, BarcodeResetOptions and Scans all reference this Id, and
                    // deleting a barcode cascades to all three.
                    table.PrimaryKey("PK_Barcodes", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Barcodes_Events_EventId",
                        column: x => x.EventId,
                        principalTable: "Events",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // The order and ticket type links have no delete action. While foreign keys
                    // are enforced, an order or ticket type still used by a barcode cannot be
                    // deleted on its own.
                    table.ForeignKey(
                        name: "FK_Barcodes_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Barcodes_TicketTypes_TicketTypeId",
                        column: x => x.TicketTypeId,
                        principalTable: "TicketTypes",
                        principalColumn: "Id");
                });

            // A restriction is deleted with its entrance or its event. TicketTypeId is nullable
            // and has no delete action.
            migrationBuilder.CreateTable(
                name: "EntranceRestrictions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EntranceId = table.Column<long>(type: "INTEGER", nullable: false),
                    TicketTypeId = table.Column<string>(type: "TEXT", nullable: true),
                    EventId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EntranceRestrictions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_EntranceRestrictions_Entrances_EntranceId",
                        column: x => x.EntranceId,
                        principalTable: "Entrances",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_EntranceRestrictions_Events_EventId",
                        column: x => x.EventId,
                        principalTable: "Events",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_EntranceRestrictions_TicketTypes_TicketTypeId",
                        column: x => x.TicketTypeId,
                        principalTable: "TicketTypes",
                        principalColumn: "Id");
                });

            // The unique index on BarcodeId allows at most one row per barcode, and the cascade
            // drops that row with the barcode.
            migrationBuilder.CreateTable(
                name: "BarcodeResetOptions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    BarcodeId = table.Column<long>(type: "INTEGER", nullable: false),
                    From = table.Column<DateTime>(type: "TEXT", nullable: false),
                    To = table.Column<DateTime>(type: "TEXT", nullable: true),
                    FrequencyMins = table.Column<int>(type: "INTEGER", nullable: true),
                    IncrementAmount = table.Column<int>(type: "INTEGER", nullable: false),
                    IncrementType = table.Column<int>(type: "INTEGER", nullable: false),
                    FrequencyType = table.Column<int>(type: "INTEGER", nullable: false),
                    ResetType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BarcodeResetOptions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_BarcodeResetOptions_Barcodes_BarcodeId",
                        column: x => x.BarcodeId,
                        principalTable: "Barcodes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // BarcodeId is required and uniquely indexed, so each imported order belongs to
            // exactly one barcode, and a barcode has at most one. It is deleted with the barcode.
            migrationBuilder.CreateTable(
                name: "ImportedOrders",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    BarcodeId = table.Column<long>(type: "INTEGER", nullable: false),
                    Source = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    PostCode = table.Column<string>(type: "TEXT", nullable: true),
                    SeatInfo = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImportedOrders", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ImportedOrders_Barcodes_BarcodeId",
                        column: x => x.BarcodeId,
                        principalTable: "Barcodes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // BarcodeId, AreaId, EntranceId and EventId are all optional. BarcodeMatched keeps the
            // scanned code as text, and with EventId it is what successful-scan counts group on.
            // ScanResultType holds the result name.
            migrationBuilder.CreateTable(
                name: "Scans",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    BarcodeId = table.Column<long>(type: "INTEGER", nullable: true),
                    BarcodeMatched = table.Column<string>(type: "TEXT", nullable: true),
                    AreaId = table.Column<long>(type: "INTEGER", nullable: true),
                    EntranceId = table.Column<long>(type: "INTEGER", nullable: true),
                    EventId = table.Column<long>(type: "INTEGER", nullable: true),
                    DeviceId = table.Column<long>(type: "INTEGER", nullable: false),
                    DeviceDisplay = table.Column<string>(type: "TEXT", nullable: true),
                    RecordedDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ScanResultType = table.Column<string>(type: "TEXT", nullable: true),
                    ScanType = table.Column<string>(type: "TEXT", nullable: true),
                    Synced = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Scans", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Scans_Areas_AreaId",
                        column: x => x.AreaId,
                        principalTable: "Areas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Scans_Barcodes_BarcodeId",
                        column: x => x.BarcodeId,
                        principalTable: "Barcodes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Scans_Entrances_EntranceId",
                        column: x => x.EntranceId,
                        principalTable: "Entrances",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Unlike the barcode, area and entrance links, which delete the scan, the
                    // event link has no delete action. A scan that still names an event blocks
                    // deleting that event while foreign keys are enforced, unless the same delete
                    // removes the scan through its barcode.
                    table.ForeignKey(
                        name: "FK_Scans_Events_EventId",
                        column: x => x.EventId,
                        principalTable: "Events",
                        principalColumn: "Id");
                });

            // Indexes are plain unless marked unique. Only reset options and imported orders are
            // limited to one per barcode.
            migrationBuilder.CreateIndex(
                name: "IX_Areas_AreaConfigurationId",
                table: "Areas",
                column: "AreaConfigurationId");

            migrationBuilder.CreateIndex(
                name: "IX_BarcodeResetOptions_BarcodeId",
                table: "BarcodeResetOptions",
                column: "BarcodeId",
                unique: true);

            // Not unique, because a code may appear under several events. This index serves
            // lookups by code alone.
            migrationBuilder.CreateIndex(
                name: "IX_Barcodes_Code",
                table: "Barcodes",
                column: "Code");

            // Serves the lookup of one code within one event.
            migrationBuilder.CreateIndex(
                name: "IX_Barcodes_EventId_Code",
                table: "Barcodes",
                columns: new[] { "EventId", "Code" });

            // SQLite uses a composite index from its leftmost column, so this one helps only
            // queries that constrain EventId.
            migrationBuilder.CreateIndex(
                name: "IX_Barcodes_EventId_IsSeated_Code_SeeBarcodeType_IsEnabled",
                table: "Barcodes",
                columns: new[] { "EventId", "IsSeated", "Code", "SeeBarcodeType", "IsEnabled" });

            // Serves the exact-match lookup by hold flag.
            migrationBuilder.CreateIndex(
                name: "IX_Barcodes_HoldFlag",
                table: "Barcodes",
                column: "HoldFlag");

            // Serves fetching all barcodes of one local order.
            migrationBuilder.CreateIndex(
                name: "IX_Barcodes_OrderId",
                table: "Barcodes",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_Barcodes_SeeBarcodeType",
                table: "Barcodes",
                column: "SeeBarcodeType");

            migrationBuilder.CreateIndex(
                name: "IX_Barcodes_TicketTypeId",
                table: "Barcodes",
                column: "TicketTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_EntranceRestrictions_EntranceId",
                table: "EntranceRestrictions",
                column: "EntranceId");

            migrationBuilder.CreateIndex(
                name: "IX_EntranceRestrictions_EventId",
                table: "EntranceRestrictions",
                column: "EventId");

            migrationBuilder.CreateIndex(
                name: "IX_EntranceRestrictions_TicketTypeId",
                table: "EntranceRestrictions",
                column: "TicketTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_Entrances_AreaId",
                table: "Entrances",
                column: "AreaId");

            migrationBuilder.CreateIndex(
                name: "IX_Events_AreaConfigurationId",
                table: "Events",
                column: "AreaConfigurationId");

            // Not unique, so different events may share a name.
            migrationBuilder.CreateIndex(
                name: "IX_Events_Name",
                table: "Events",
                column: "Name");

            migrationBuilder.CreateIndex(
                name: "IX_ImportedOrders_BarcodeId",
                table: "ImportedOrders",
                column: "BarcodeId",
                unique: true);

            // The columns match the four exact-match filters of the external source lookup.
            migrationBuilder.CreateIndex(
                name: "IX_ImportedOrders_Source_FirstName_LastName_PostCode",
                table: "ImportedOrders",
                columns: new[] { "Source", "FirstName", "LastName", "PostCode" });

            migrationBuilder.CreateIndex(
                name: "IX_Orders_FirstName_LastName_PostCode_OrderId",
                table: "Orders",
                columns: new[] { "FirstName", "LastName", "PostCode", "OrderId" });

            // Not unique, since one order reference may occur on several rows.
            migrationBuilder.CreateIndex(
                name: "IX_Orders_OrderId",
                table: "Orders",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_Scans_AreaId",
                table: "Scans",
                column: "AreaId");

            migrationBuilder.CreateIndex(
                name: "IX_Scans_BarcodeId_AreaId",
                table: "Scans",
                columns: new[] { "BarcodeId", "AreaId" });

            migrationBuilder.CreateIndex(
                name: "IX_Scans_BarcodeId_EntranceId_AreaId",
                table: "Scans",
                columns: new[] { "BarcodeId", "EntranceId", "AreaId" });

            migrationBuilder.CreateIndex(
                name: "IX_Scans_EntranceId",
                table: "Scans",
                column: "EntranceId");

            migrationBuilder.CreateIndex(
                name: "IX_Scans_EventId_BarcodeMatched",
                table: "Scans",
                columns: new[] { "EventId", "BarcodeMatched" });

            // Holds every column the successful-scan count reads: event, code and result.
            migrationBuilder.CreateIndex(
                name: "IX_Scans_EventId_BarcodeMatched_ScanResultType",
                table: "Scans",
                columns: new[] { "EventId", "BarcodeMatched", "ScanResultType" });

            migrationBuilder.CreateIndex(
                name: "IX_TicketTypes_EventId",
                table: "TicketTypes",
                column: "EventId");

            // Not unique, so ticket types of different events may share a narrative.
            migrationBuilder.CreateIndex(
                name: "IX_TicketTypes_Narrative",
                table: "TicketTypes",
                column: "Narrative");
        }
    }
}
