using System.Linq;
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase;
using TalleRex.EnterpriseServer.DataBase.Migrations;
using Xunit;

namespace TalleRex.EnterpriseServer.Database.Tests
{
    public class MigrationManagerTests
    {
        [Fact]
        public void LatestVersionIsTheHighestMigrationTheAssemblyHolds()
        {
            var highest = typeof(Migration0002).Assembly.GetTypes()
                .Where(t => typeof(IMigration).IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(t => t.GetCustomAttributes(typeof(MigrationAttribute), false).Cast<MigrationAttribute>())
                .Max(a => a.Version);

            // DoMigration compares the database's version with this number to decide whether to run.
            Assert.Equal(highest, MigrationManager.GetLatestMigrationNumber());
        }
    }
}
