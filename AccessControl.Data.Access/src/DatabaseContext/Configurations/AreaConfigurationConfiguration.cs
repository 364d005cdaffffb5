/*
 * Maps the entity named AreaConfiguration, not this Configurations class, as the parent of many
 * areas, each area referring to it through AreaConfigurationId; the constructor applies this
 * immediately.
 */
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public class AreaConfigurationConfiguration : IEntityTypeConfiguration<Model.AreaConfiguration>
	{
		public AreaConfigurationConfiguration(EntityTypeBuilder<Model.AreaConfiguration> entity)
		{
			Configure(entity);
		}

		public void Configure(EntityTypeBuilder<Model.AreaConfiguration> entity)
		{
			entity.HasMany(c => c.Areas).WithOne(c => c.AreaConfiguration).HasForeignKey(c => c.AreaConfigurationId);
		}
	}
}
