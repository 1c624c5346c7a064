/*
 * Adds a nullable DuoSecurity flag to RDS collection settings. Migrating down throws.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4071, "#10936: Add Duo Security RDS Collection User Group Sync to Duo Admin Portal")]
    public class Migration4071 : Migration
    {
        public override void Up()
        {
            // There is no existence check, so a rerun fails once the column exists. Existing rows
            // get NULL.
            Execute.Sql("ALTER TABLE [dbo].[RDSCollectionSettings] ADD DuoSecurity BIT NULL;");
        }
        public override void Down() => throw new NotImplementedException();
    }
}
