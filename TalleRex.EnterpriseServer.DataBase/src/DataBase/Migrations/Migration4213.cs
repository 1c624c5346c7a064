/*
 * Recreates GetExchangeAccountsCount, which returns through @TotalNumber how many accounts of one
 * item, optionally of one type, the actor may count.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4213, "#11754 [Active Users] Add SP GetExchangeAccountsCount")]
    public class Migration4213 : Migration
    {
        public override void Up()
        {
            // Dropping the procedure first lets the script run whether or not it already exists. A
            // NULL @AccountType counts every type. For a peer actor whose PeerAllLocations is 0
            // (NULL is treated as 1), types 1, 7 and 11 count only at locations in that actor's
            // PeerUserLocations. Other types, and other actors, count without that filter.
            // ExchangeAccountsDecrypted is read between OpenCYNEDEXKey and CloseCYNEDEXKey.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountsCount')
DROP PROCEDURE [dbo].[GetExchangeAccountsCount]
GO
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountsCount]
	@ActorID int,
	@ItemID int,
	@AccountType int,
	@TotalNumber int OUTPUT

AS
EXEC OpenCYNEDEXKey
SELECT
  @TotalNumber = Count([AccountID])
FROM  ExchangeAccountsDecrypted AS E
LEFT JOIN Users ON Users.UserID=@ActorID AND Users.IsPeer=1 AND ISNULL(Users.PeerAllLocations, cast(1 as bit)) = 0
LEFT JOIN PeerUserLocations ON PeerUserLocations.LocationId=E.OrganizationLocationId AND PeerUserLocations.UserId=@ActorID
WHERE
	E.ItemID = @ItemID AND
	(E.AccountType = @AccountType OR @AccountType IS NULL)
	AND (Users.UserID IS NULL OR ISNULL(E.AccountType, -1) NOT IN (1, 7, 11) OR PeerUserLocations.LocationId IS NOT NULL)
EXEC CloseCYNEDEXKey
RETURN");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
