/*
 * Brings a database to the current schema by running embedded SQL scripts in a fixed order. It
 * handles three cases: an empty database, an existing install, and a database converted from
 * SolidCP.
 */
using FluentMigrator;
using FluentMigrator.Extensions;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;
using TalleRex.EnterpriseServer.Database.Extensions;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(1, "InitUpdate")]
    public class Migration0001 : Migration
    {
        public override void Up()
        {
            if (!this.TableExists("SystemSettings"))
            {
                //TalleRex is not installed. Create DB
                this.Execute.Sql(Properties.Resources.install_db);
            }

            // Either SfB table marks a SolidCP database. Its conversion runs after the install
            // step and before the common update.
            if (this.TableExists("SfBUserPlans") || this.TableExists("SfBUsers"))
            {
                //Database from SolidCP. Migrate to TalleRex
                this.Execute.Sql(Properties.Resources.update_db_from_solidcp);
                // The IF NOT EXISTS guard writes the marker row at most once. Its Version is
                // copied from the lowest existing Version.
                this.Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[Versions] WHERE [DatabaseVersion] = N'Migrated from SolidCP to TalleRex')
                    BEGIN
                        INSERT INTO [dbo].[Versions] ([DatabaseVersion], [BuildDate], [Version]) Values(N'Migrated from SolidCP to TalleRex', CAST(GETDATE() AS DATE), (SELECT MIN(Version) FROM [dbo].[Versions]))
                    END
                GO");
            }

            // Runs on every path, so this script must suit both a fresh install and a converted
            // database.
            this.Execute.Sql(Properties.Resources.update_db);

        }

        public override void Down()
        {
        }
    }
}
