/*
 * Builds Entity Framework contexts for EnterpriseServerContext on SQL Server. The connection
 * string comes from the caller or, when none is given, from appsettings.json in the current
 * working directory. The instance method reads AppSettings:ConnectionString and falls back to
 * ConnectionStrings:EnterpriseServer, while the static one reads only the first key. Configuration
 * is rebuilt on every lookup.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using TalleRex.EnterpriseServer.Code.Data.Common;
using System.IO;

namespace TalleRex.CoreEnterpriseServer.Code.Common
{
    public class BaseDbContextController
    {
        /// <summary>
        /// Only null triggers the configuration lookup; an empty string passed in goes straight to
        /// UseSqlServer. The returned context is newly created and belongs to the caller.
        /// </summary>
        protected EnterpriseServerContext CreateDbContext(string connectionString = null)
        {
            if (connectionString == null)
            {
                connectionString = GetConnectionString();
            }

            return new EnterpriseServerContext(new DbContextOptionsBuilder<EnterpriseServerContext>().UseSqlServer(connectionString).Options);
        }

        /// <summary>
        /// Needs no instance and reads only AppSettings:ConnectionString, with no second key to
        /// try.
        /// </summary>
        protected static EnterpriseServerContext CreateStaticDbContext(string connectionString = null)
        {
            if (connectionString == null)
            {
                var builder = new ConfigurationBuilder()
                               .SetBasePath(Directory.GetCurrentDirectory())
                               .AddJsonFile("appsettings.json");

                IConfigurationRoot configuration = builder.Build();

                connectionString = configuration.GetSection("AppSettings:ConnectionString").Get<string>();
            }

            return new EnterpriseServerContext(new DbContextOptionsBuilder<EnterpriseServerContext>().UseSqlServer(connectionString).Options);
        }

        private string GetConnectionString()
        {
            var builder = new ConfigurationBuilder()
               .SetBasePath(Directory.GetCurrentDirectory())
               .AddJsonFile("appsettings.json");

            IConfigurationRoot configuration = builder.Build();

            var connectionString = configuration.GetSection("AppSettings:ConnectionString").Get<string>();

            // A missing key (null) and an empty value both move on to the ConnectionStrings
            // section, and that result is returned even if it is null as well.
            if (string.IsNullOrEmpty(connectionString))
            {
                connectionString = configuration.GetSection("ConnectionStrings:EnterpriseServer").Get<string>();
            }

            return connectionString;
        }
    }
}
