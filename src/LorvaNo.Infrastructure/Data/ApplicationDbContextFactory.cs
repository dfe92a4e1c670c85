using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace LorvaNo.Infrastructure.Data
{
    /// <summary>
    /// Used by EF Core migrations design-time tooling to create ApplicationDbContext
    /// without running the full ASP.NET Core host.
    /// </summary>
    public class ApplicationDbContextFactory
        : IDesignTimeDbContextFactory<ApplicationDbContext>
    {
        /// <summary>
        /// Design-time tooling calls this when running migrations. The args are never read, so
        /// command-line arguments have no effect here.
        /// </summary>
        public ApplicationDbContext CreateDbContext(string[] args)
        {
            var optionsBuilder = new DbContextOptionsBuilder<ApplicationDbContext>();

            // This connection string is fixed here, so migrations built through this factory
            // always target this server, whatever the running site is configured to use.
            optionsBuilder.UseSqlServer("Data Source=sql.example;Initial Catalog=app_db;User Id=app_db_admin;Password=<DB_PASSWORD>; Connection Timeout=30;TrustServerCertificate=False");

            return new ApplicationDbContext(optionsBuilder.Options);
        }
    }
}
