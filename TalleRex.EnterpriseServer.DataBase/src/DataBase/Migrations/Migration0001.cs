/*
 * Migration version 1 brings the database to its base schema from embedded SQL resources. The
 * install script runs only when SystemSettings is missing, an extra upgrade script runs when
 * either SfB table exists, and the general update script runs every time; Down is empty.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;
using TalleRex.EnterpriseServer.DataBase.Properties;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(1, "InitUpdate")]
    public class Migration0001 : Migration
    {
        public override void Up()
        {
            if (!this.TableExists("SystemSettings", "dbo"))
            {
                Execute.Sql(Resources.install_db);
            }

            if (this.TableExists("SfBUserPlans", "dbo") || this.TableExists("SfBUsers", "dbo"))
            {
                Execute.Sql(Resources.update_db_from_solidcp);
                
            }

            Execute.Sql(Resources.update_db);

            // Creates an empty AddAuditLogRecord stub only when no such procedure exists; EXEC is
            // used because CREATE PROCEDURE must be the only statement in its batch.
            Execute.Sql(@"IF OBJECT_ID(N'[dbo].[AddAuditLogRecord]', N'P') IS NULL
            BEGIN
                EXEC ('CREATE PROCEDURE [dbo].[AddAuditLogRecord] AS BEGIN SET NOCOUNT ON; RETURN; END')
            END");
        }

        public override void Down()
        {
        }
    }
}
