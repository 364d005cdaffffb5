using AccessControl.Data.Model;
using DorvoTia.Scanning.Models;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public partial class UserConfigurationConfiguration
	{
		public void Configure(EntityTypeBuilder<UserConfiguration> entity)
		{
			// ScanMode is an Enumeration, stored by its name; null while no mode was chosen.
			entity.Property(c => c.ScanMode)
				.HasConversion(
					mode => mode != null ? mode.Name : null,
					name => name != null ? Enumeration.FromName<ScanMode>(name) : null)
				.IsRequired(false);
		}
	}
}
