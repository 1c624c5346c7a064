/*
 * Redefines GetExchangeOrganization so that, for the given ItemID, it returns only the
 * organization's mailbox, Lync and Teams plan ids.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4286, "#12238 Change licenses algorithm optimization")]
    public class Migration4286 : Migration
    {
        public override void Up()
        {
            // ALTER requires the procedure to exist already.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeOrganization]
(
 @ItemID int
)
AS
SELECT
 ItemID,
 ExchangeMailboxPlanID,
 LyncUserPlanID,
 TeamsUserPlanId
FROM
 ExchangeOrganizations
WHERE
 ItemID = @ItemID
RETURN
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
