/*
 * Adds a nullable datetime MinBillingAt column to EcSubscriptions, so existing subscriptions read
 * NULL.
 */
using FluentMigrator;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4884, "#15496 Per-add-on start billing date - EcSubscriptions.MinBillingAt")]
    public class Migration4884 : Migration
    {
        public override void Up()
        {
            // COL_LENGTH returns NULL only when the column is missing, so a re-run skips the
            // ALTER.
            Execute.Sql(@"
IF COL_LENGTH('dbo.EcSubscriptions', 'MinBillingAt') IS NULL
    ALTER TABLE [dbo].[EcSubscriptions] ADD [MinBillingAt] datetime NULL
GO
");
        }

        public override void Down()
        {
            // Leaves the column in place.
            return;
        }
    }
}
