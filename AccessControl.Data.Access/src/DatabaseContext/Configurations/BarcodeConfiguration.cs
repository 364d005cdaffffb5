using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public class BarcodeConfiguration : IEntityTypeConfiguration<Barcode>
	{
		public BarcodeConfiguration(EntityTypeBuilder<Barcode> entity)
		{
			Configure(entity);
		}

		public void Configure(EntityTypeBuilder<Barcode> entity)
		{
			// One-to-one link: the foreign key BarcodeId sits on ImportedOrder, so each barcode
			// has at most one imported order.
			entity.HasOne(c => c.ImportedOrder).WithOne(c => c.Barcode).HasForeignKey<ImportedOrder>(c => c.BarcodeId);

			// Get matching barcode
			entity.HasIndex(t => new { t.EventId, t.Code });

			// Get number of barcode by ticket type
			entity.HasIndex(t => new { t.TicketTypeId });

			// Get number of barcode by see barcode type
			entity.HasIndex(t => new { t.SeeBarcodeType });

			// Get barcode to import data from see
			entity.HasIndex(t => new { t.Code });

			// For resetting barcode with the hold flag true
			entity.HasIndex(t => new { t.HoldFlag });

			// For resetting dorvotia barcode
			entity.HasIndex(t => new { t.EventId, t.IsSeated, t.Code, t.SeeBarcodeType, t.IsEnabled });
		}
	}
}
