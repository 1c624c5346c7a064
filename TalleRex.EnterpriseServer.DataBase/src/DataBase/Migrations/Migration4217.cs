/*
 * Redefines GetExchangeAccountsCount with the same parameters and the same @TotalNumber output.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Counts the plain ExchangeAccounts table, so the OpenCYNEDEXKey and CloseCYNEDEXKey calls of the
    /// 4213 version are no longer made.
    /// </summary>
    [Migration(4217, "#11754 [Active Users] Update SP GetExchangeAccountsCount")]
    public class Migration4217 : Migration
    {
        public override void Up()
        {
            // For a peer actor whose PeerAllLocations is 0, accounts of type 1, 7 or 11 count only
            // at locations listed in PeerUserLocations. Every other actor, and every other type,
            // counts without that check.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeAccountsCount]
	@ActorID int,
	@ItemID int,
	@AccountType int,
	@TotalNumber int OUTPUT

AS
SELECT
  @TotalNumber = Count([AccountID])
FROM  ExchangeAccounts AS E
LEFT JOIN Users ON Users.UserID=@ActorID AND Users.IsPeer=1 AND ISNULL(Users.PeerAllLocations, cast(1 as bit)) = 0
LEFT JOIN PeerUserLocations ON PeerUserLocations.LocationId=E.OrganizationLocationId AND PeerUserLocations.UserId=@ActorID
WHERE
	E.ItemID = @ItemID AND
	(E.AccountType = @AccountType OR @AccountType IS NULL)
	AND (Users.UserID IS NULL OR ISNULL(E.AccountType, -1) NOT IN (1, 7, 11) OR PeerUserLocations.LocationId IS NOT NULL)
RETURN");
        }

        /// <summary>
        /// Down throws, so this step cannot be reverted.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
