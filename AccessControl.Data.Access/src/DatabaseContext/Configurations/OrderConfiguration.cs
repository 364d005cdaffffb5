/*
 * Adds two non-unique indexes to orders: one on OrderId alone, and one led by first name, last
 * name and post code with OrderId last for customer searches.
 */
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public class OrderConfiguration : IEntityTypeConfiguration<Order>
	{
		public OrderConfiguration(EntityTypeBuilder<Order> entity)
		{
			Configure(entity);
		}

		public void Configure(EntityTypeBuilder<Order> entity)
		{
			// For searching by order id
			entity.HasIndex(t => new { t.OrderId });

			// For searching by customer info
			entity.HasIndex(t => new { t.FirstName, t.LastName, t.PostCode, t.OrderId });
		}
	}
}
