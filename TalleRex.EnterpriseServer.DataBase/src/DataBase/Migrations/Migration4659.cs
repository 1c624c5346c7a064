/*
 * Replaces the body of GetExchangeOrganization so it returns ItemID and the three plan ID columns
 * from the ExchangeOrganizations row matching @ItemID, or an empty set when none matches; Down
 * throws, so there is no rollback.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Rebinds `GetExchangeOrganization` to the renamed `SkypeForBusinessUserPlanID` column and
    /// adds `TeamsUserPlanId` to its result.
    /// </summary>
    [Migration(4659, "Fix GetExchangeOrganization referencing renamed LyncUserPlanID column")]
    public class Migration4659 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeOrganization]
(
 @ItemID int
)
AS
SELECT
 ItemID,
 ExchangeMailboxPlanID,
 SkypeForBusinessUserPlanID,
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
