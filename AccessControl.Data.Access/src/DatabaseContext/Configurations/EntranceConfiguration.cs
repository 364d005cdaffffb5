/*
 * Maps one entrance to many restrictions, each restriction naming its entrance by EntranceId;
 * EntranceRestrictionConfiguration declares the same link from the restriction's side.
 */
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public class EntranceConfiguration : IEntityTypeConfiguration<Entrance>
	{
		public EntranceConfiguration(EntityTypeBuilder<Entrance> entity)
		{
			Configure(entity);
		}

		public void Configure(EntityTypeBuilder<Entrance> entity)
		{
			entity.HasMany(c => c.Restrictions).WithOne(c => c.Entrance).HasForeignKey(c => c.EntranceId);
		}
	}
}
