using System;
using System.Collections.Generic;
using System.Linq;
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	/// <summary>
	/// Stores TicketTypeIds as a single comma-separated text column.
	/// </summary>
	public class UserEventConfigurationConfiguration : IEntityTypeConfiguration<UserEventConfiguration>
	{
		public UserEventConfigurationConfiguration(EntityTypeBuilder<UserEventConfiguration> entity)
		{
			Configure(entity);
		}

		/// <summary>
		/// A null list is stored as null; split with RemoveEmptyEntries, so ["1","2"] becomes "1,2"
		/// and an empty string reads back as an empty list. An id that contains a comma would be
		/// split into two when read back.
		/// </summary>
		public void Configure(EntityTypeBuilder<UserEventConfiguration> entity)
		{
			// Convert List<string> to/from a single string for storage.
			entity.Property(w => w.TicketTypeIds)
					.HasConversion(
							values => values != null ? string.Join(",", values) : null,
							concatenated => concatenated != null ? concatenated.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList() : null
					);

			// To help change tracking accept lists.
			entity.Property(w => w.TicketTypeIds)
					.Metadata.SetValueComparer(new ValueComparer<List<string>>(
							(a, b) => a == null ? b == null : b != null && a.SequenceEqual(b),
							// Takes each x in the collection and computes the hash code individually
							l => l.Aggregate(0, (aggregate, item) => HashCode.Combine(aggregate, item.GetHashCode())),
							l => l.ToList()
					));
		}
	}
}
