/*
 * Ties each entrance restriction to one event, one ticket type and one entrance through EventId,
 * TicketTypeId and EntranceId, and gives each parent a collection of its restrictions.
 */
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public class EntranceRestrictionConfiguration : IEntityTypeConfiguration<EntranceRestriction>
	{
		public EntranceRestrictionConfiguration(EntityTypeBuilder<EntranceRestriction> entity)
		{
			Configure(entity);
		}

		public void Configure(EntityTypeBuilder<EntranceRestriction> entity)
		{
			entity.HasOne(c => c.Event)
					.WithMany(c => c.EntranceRestrictions)
					.HasForeignKey(c => c.EventId);

			entity.HasOne(c => c.TicketType)
					.WithMany(c => c.EntranceRestrictions)
					.HasForeignKey(c => c.TicketTypeId);

			// Same foreign key and navigations as in EntranceConfiguration, so both describe a
			// single relationship.
			entity.HasOne(c => c.Entrance)
					.WithMany(c => c.Restrictions)
					.HasForeignKey(c => c.EntranceId);
		}
	}
}
