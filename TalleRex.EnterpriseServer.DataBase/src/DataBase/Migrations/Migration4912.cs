/*
 * Adds a nullable NVARCHAR(320) RequestedByEmail column to DeviceDiagnosticBundles. COL_LENGTH
 * returns NULL while the column is absent, so a rerun adds nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4912, "#15452 Add DeviceDiagnosticBundles.RequestedByEmail")]
    public class Migration4912 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF COL_LENGTH('dbo.DeviceDiagnosticBundles', 'RequestedByEmail') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [RequestedByEmail] NVARCHAR(320) NULL
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
