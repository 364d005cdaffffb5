/*
 * Declared partial; the constructor runs Configure on the given builder as soon as the object is
 * created.
 */
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public partial class UserConfigurationConfiguration : IEntityTypeConfiguration<UserConfiguration>
	{
		public UserConfigurationConfiguration(EntityTypeBuilder<UserConfiguration> entity)
		{
			Configure(entity);
		}
	}
}
