/*
 * Links each scan to an optional barcode, area and entrance, and indexes scans by event and by
 * barcode.
 */
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public class ScanConfiguration : IEntityTypeConfiguration<Scan>
	{
		public ScanConfiguration(EntityTypeBuilder<Scan> entity)
		{
			Configure(entity);
		}

		public void Configure(EntityTypeBuilder<Scan> entity)
		{
			// IsRequired(false) keeps BarcodeId nullable, so a scan can be stored without a
			// barcode; deleting a barcode, area or entrance cascades to the scans that reference
			// it.
			entity.HasOne(d => d.Barcode).WithMany(d => d.Scans)
				.HasForeignKey(d => d.BarcodeId)
				.IsRequired(false)
				.OnDelete(DeleteBehavior.Cascade);

			entity.HasOne(d => d.Area).WithMany(d => d.Scans)
				.HasForeignKey(d => d.AreaId)
				.IsRequired(false)
				.OnDelete(DeleteBehavior.Cascade);

			entity.HasOne(d => d.Entrance).WithMany(d => d.Scans)
				.HasForeignKey(d => d.EntranceId)
				.IsRequired(false)
				.OnDelete(DeleteBehavior.Cascade);

			// Filter scans by
			entity.HasIndex(t => new { t.EventId, t.BarcodeMatched });
			// Extends the index above with the scan result type for filters that also pick a
			// result.
			entity.HasIndex(t => new { t.EventId, t.BarcodeMatched, t.ScanResultType });

			// Get matching scans
			entity.HasIndex(t => new { t.BarcodeId, t.AreaId });
			entity.HasIndex(t => new { t.BarcodeId, t.EntranceId, t.AreaId });
		}
	}
}
