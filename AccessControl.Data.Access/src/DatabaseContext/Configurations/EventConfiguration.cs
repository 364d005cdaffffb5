/*
 * Adds a non-unique index on event name to speed up event lists; the constructor applies it to the
 * builder it is given.
 */
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public class EventConfiguration : IEntityTypeConfiguration<Event>
	{
		public EventConfiguration(EntityTypeBuilder<Event> entity)
		{
			Configure(entity);
		}

		public void Configure(EntityTypeBuilder<Event> entity)
		{
			// For event lists
			entity.HasIndex(e => new { Name = e.Name });
		}
	}
}
