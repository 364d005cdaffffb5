/*
 * Lets EF Core design-time tools such as migrations create the context without the application's
 * startup, using a SQLite file named accesscontrol.db; the args are ignored.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace AccessControl.Data.Access.DatabaseContext
{
	public class AppDbContextFactory : IDesignTimeDbContextFactory<AppDbContext>
	{
		public AppDbContext CreateDbContext(string[] args)
		{
			var optionsBuilder = new DbContextOptionsBuilder<AppDbContext>();
			optionsBuilder.UseSqlite("Filename=accesscontrol.db");

			return new AppDbContext(optionsBuilder.Options);
		}
	}
}
