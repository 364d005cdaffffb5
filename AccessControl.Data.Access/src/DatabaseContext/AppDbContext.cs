/*
 * Sets up the Entity Framework Core session for the access-control database, with one DbSet for
 * each stored entity, from events and ticket types through areas, entrances, orders, barcodes and
 * scans to per-user settings. OnModelCreating builds the model by handing each entity's type
 * builder to a matching class from the Configurations namespace, which adds relationships and
 * indexes.
 */
using AccessControl.Data.Access.DatabaseContext.Configurations;
using AccessControl.Data.Model;
using AccessControl.Models;
using Microsoft.EntityFrameworkCore;

namespace AccessControl.Data.Access.DatabaseContext
{
	public class AppDbContext : DbContext
	{
		/// <summary>
		/// The parameterless constructor sets no options, and OnConfiguring adds none, so the
		/// database provider must come from options passed to the other constructor, as
		/// AppDbContextFactory does.
		/// </summary>
		public AppDbContext() { }

		public AppDbContext(DbContextOptions<AppDbContext> options) : base(options) { }

		public DbSet<Event> Events { get; set; }

		public DbSet<TicketType> TicketTypes { get; set; }

		/// <summary>
		/// Qualified with Model because the Configurations namespace also has a class named
		/// AreaConfiguration.
		/// </summary>
		public DbSet<Model.AreaConfiguration> AreaConfigurations { get; set; }
		public DbSet<Area> Areas { get; set; }
		public DbSet<Entrance> Entrances { get; set; }
		public DbSet<EntranceRestriction> EntranceRestrictions { get; set; }
		public DbSet<Device> Devices { get; set; }

		public DbSet<Order> Orders { get; set; }

		public DbSet<Barcode> Barcodes { get; set; }
		public DbSet<ImportedOrder> ImportedOrders { get; set; }
		public DbSet<Scan> Scans { get; set; }

		public DbSet<BarcodeResetOptions> BarcodeResetOptions { get; set; }

		public DbSet<Sync> Syncs { get; set; }

		public DbSet<UserEventConfiguration> UserEventConfigurations { get; set; }
		public DbSet<UserSetting> UserSettings { get; set; }
		public DbSet<UserConfiguration> UserConfigurations { get; set; }

		protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
		{
			base.OnConfiguring(optionsBuilder);
		}

		/// <summary>
		/// Devices, Syncs and BarcodeResetOptions are not passed to any configuration class here.
		/// </summary>
		protected override void OnModelCreating(ModelBuilder modelBuilder)
		{
			base.OnModelCreating(modelBuilder);
			// Each configuration constructor already applies its rules to the builder it receives,
			// and ApplyConfiguration then calls Configure for the same entity type.
			modelBuilder.ApplyConfiguration(new Configurations.AreaConfiguration(modelBuilder.Entity<Area>()));
			modelBuilder.ApplyConfiguration(new AreaConfigurationConfiguration(modelBuilder.Entity<Model.AreaConfiguration>()));
			modelBuilder.ApplyConfiguration(new BarcodeConfiguration(modelBuilder.Entity<Barcode>()));
			modelBuilder.ApplyConfiguration(new EntranceConfiguration(modelBuilder.Entity<Entrance>()));
			modelBuilder.ApplyConfiguration(new EntranceRestrictionConfiguration(modelBuilder.Entity<EntranceRestriction>()));
			modelBuilder.ApplyConfiguration(new EventConfiguration(modelBuilder.Entity<Event>()));
			modelBuilder.ApplyConfiguration(new ImportedOrderConfiguration(modelBuilder.Entity<ImportedOrder>()));
			modelBuilder.ApplyConfiguration(new OrderConfiguration(modelBuilder.Entity<Order>()));
			modelBuilder.ApplyConfiguration(new ScanConfiguration(modelBuilder.Entity<Scan>()));
			modelBuilder.ApplyConfiguration(new TicketTypeConfiguration(modelBuilder.Entity<TicketType>()));
			modelBuilder.ApplyConfiguration(new UserConfigurationConfiguration(modelBuilder.Entity<UserConfiguration>()));
			modelBuilder.ApplyConfiguration(new UserEventConfigurationConfiguration(modelBuilder.Entity<UserEventConfiguration>()));
			modelBuilder.ApplyConfiguration(new UserSettingConfiguration(modelBuilder.Entity<UserSetting>()));
		}
	}
}
