/*
 * Adds two separate non-unique indexes to ticket types, one on EventId for listing an event's
 * ticket types and one on Narrative for lookups by that text.
 */
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public class TicketTypeConfiguration : IEntityTypeConfiguration<TicketType>
	{
		public TicketTypeConfiguration(EntityTypeBuilder<TicketType> entity)
		{
			Configure(entity);
		}

		public void Configure(EntityTypeBuilder<TicketType> entity)
		{
			// For ticket type lists
			entity.HasIndex(t => new { t.EventId });

			// For ticket type by narrative search
			entity.HasIndex(t => new { t.Narrative });
		}
	}
}
