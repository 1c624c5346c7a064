/*
 * Clears NewAzureAdUser on four named seed User Role templates, those with no OrgItemId and
 * OwnerUserId 1. Down sets the flag back on rows with the same names.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4940, "#16723: Seed User Role templates no longer require a Microsoft 365 user")]
    public class Migration4940 : Migration
    {
        public override void Up()
        {
            // The NewAzureAdUser = 1 test limits the update to rows still set, so a second run
            // changes nothing.
            Execute.Sql(@"
UPDATE [dbo].[UserRoles]
SET [NewAzureAdUser] = 0
WHERE [OrgItemId] IS NULL
  AND [OwnerUserId] = 1
  AND [Name] IN (N'Standard Office User', N'Field Technician', N'Executive / VIP', N'Shared / Service Account')
  AND [NewAzureAdUser] = 1;
GO
");
        }

        public override void Down()
        {
            Execute.Sql(@"
UPDATE [dbo].[UserRoles]
SET [NewAzureAdUser] = 1
WHERE [OrgItemId] IS NULL
  AND [OwnerUserId] = 1
  AND [Name] IN (N'Standard Office User', N'Field Technician', N'Executive / VIP', N'Shared / Service Account')
  AND [NewAzureAdUser] = 0;
GO
");
        }
    }
}
