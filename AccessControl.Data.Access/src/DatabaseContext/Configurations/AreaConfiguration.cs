/*
 * Maps the one-to-many link from an area to its entrances, each entrance pointing back to one area
 * through its AreaId foreign key.
 */
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public class AreaConfiguration : IEntityTypeConfiguration<Area>
	{
		public AreaConfiguration(EntityTypeBuilder<Area> entity)
		{
			Configure(entity);
		}

		public void Configure(EntityTypeBuilder<Area> entity)
		{
			entity.HasMany(c => c.Entrances).WithOne(c => c.Area).HasForeignKey(c => c.AreaId);
		}
	}
}
