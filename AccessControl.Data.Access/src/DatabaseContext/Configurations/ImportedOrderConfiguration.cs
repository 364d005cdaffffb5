/*
 * Indexes imported orders on source, first name, last name and post code, in that order, so
 * lookups that filter on source first can use it.
 */
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
	public class ImportedOrderConfiguration : IEntityTypeConfiguration<ImportedOrder>
	{
		public ImportedOrderConfiguration(EntityTypeBuilder<ImportedOrder> entity)
		{
			Configure(entity);
		}

		public void Configure(EntityTypeBuilder<ImportedOrder> entity)
		{
			// To make search by place faster
			entity.HasIndex(t => new { t.Source, t.FirstName, t.LastName, t.PostCode });
		}
	}
}
