using System;
using System.Linq;
using FluentMigrator;
using FluentMigrator.Infrastructure;
using FluentMigrator.Runner;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.DataBase.Migrations;
using Xunit;

namespace TalleRex.EnterpriseServer.Database.Tests
{
    /// <summary>
    /// The migration set as MigrationManager hands it to the runner (AddSqlServer, WithMigrationsIn
    /// of the migrations' assembly); loading it needs no database.
    /// </summary>
    public class MigrationSetTests
    {
        static System.Collections.Generic.SortedList<long, IMigrationInfo> LoadMigrations()
        {
            var assembly = typeof(Migration0002).Assembly;
            var provider = new ServiceCollection()
                .AddFluentMigratorCore().ConfigureRunner(builder => builder
                    .AddSqlServer()
                    .WithGlobalConnectionString("Server=(none)")
                    .WithMigrationsIn(assembly))
                .BuildServiceProvider();
            using (var scope = provider.CreateScope())
                return scope.ServiceProvider.GetRequiredService<IMigrationInformationLoader>().LoadMigrations();
        }

        [Fact]
        public void RunnerFindsEachVersionOfBothLineagesOnce()
        {
            // LoadMigrations throws DuplicateMigrationException when two classes share a version.
            var migrations = LoadMigrations();

            var declared = typeof(Migration0002).Assembly.GetTypes()
                .Where(t => typeof(IMigration).IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(t => t.GetCustomAttributes(typeof(MigrationAttribute), false).Cast<MigrationAttribute>())
                .Select(a => a.Version)
                .ToList();
            Assert.Equal(declared.Count, declared.Distinct().Count());
            Assert.Equal(declared.OrderBy(v => v), migrations.Keys);

            Assert.Equal(1L, migrations.Keys.First());
            Assert.Contains(5041L, migrations.Keys);
            // A version both lineages hold comes from the newer one (DataBase.Migrations) ...
            Assert.Equal("TalleRex.EnterpriseServer.DataBase.Migrations", migrations[2216].Migration.GetType().Namespace);
            // ... and one only the older lineage holds is still there.
            Assert.Equal("TalleRex.EnterpriseServer.Database.Migrations", migrations[2000].Migration.GetType().Namespace);
            // The versions written through ReleaseDbVersion.
            Assert.Contains(3130L, migrations.Keys);
            Assert.Contains(3134L, migrations.Keys);
            // Of the two Migration4653 classes, the built one adds the notification task parameters.
            Assert.StartsWith("#13382", migrations[4653].Description);
        }
    }
}
