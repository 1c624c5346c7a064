/*
 * Redefines SearchOrganizationAccounts so that accounts of type 21 are returned whenever type 7
 * is, without needing @IncludeMailboxes. Up runs one ALTER PROCEDURE script through Execute.Sql.
 * The procedure checks package rights, builds its WHERE clause as text and runs it with
 * sp_executesql between OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4936, "#16206: SearchOrganizationAccounts - return OnlineMailbox (21) like User (7)")]
    public class Migration4936 : Migration
    {
        public override void Up()
        {
            // Types 7 and 21 always qualify, while 1, 5, 6, 10, 13, 14 and 15 qualify only when
            // @IncludeMailboxes is 1. For a peer with PeerAllLocations=0, every account must have
            // a location in PeerUserLocations, so accounts with a NULL location drop out.
            // IsSkypeForBusinessUser is 'true' when a SkypeForBusinessUsers row exists for the
            // account.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[SearchOrganizationAccounts]
(
	@ActorID int,
	@ItemID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@IncludeMailboxes bit
)
AS
EXEC OpenCYNEDEXKey

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
EXEC CloseCYNEDEXKey
RETURN
END

-- start
DECLARE @condition nvarchar(700)
SET @condition = '
(EA.AccountType = 7 OR EA.AccountType = 21 OR ((EA.AccountType = 1 OR EA.AccountType = 5 OR EA.AccountType = 6 OR EA.AccountType = 10
						 OR EA.AccountType = 13 OR EA.AccountType = 14 OR EA.AccountType = 15) AND @IncludeMailboxes = 1)  )
AND EA.ItemID = @ItemID
'

IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND EA.OrganizationLocationId IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+') ';

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
AND @FilterValue <> '' AND @FilterValue IS NOT NULL
SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE ''' + REPLACE(@FilterValue, '''', '''''') + ''''

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'EA.DisplayName ASC'

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT
	EA.AccountID,
	EA.ItemID,
	EA.AccountType,
	EA.AccountName,
	EA.SamAccountName,
	EA.DisplayName,
	EA.PrimaryEmailAddress,
	EA.SubscriberNumber,
	EA.UserPrincipalName,
	EA.LevelID,
	isnull(SSL.Color, ''FFFFFF'') AS Color,
	EA.IsVIP,
	(CASE WHEN LU.AccountID IS NULL THEN ''false'' ELSE ''true'' END) as IsSkypeForBusinessUser
FROM ExchangeAccountsDecrypted AS EA
LEFT JOIN SkypeForBusinessUsers AS LU ON LU.AccountID = EA.AccountID
LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
WHERE ' + @condition

print @sql

exec sp_executesql @sql, N'@ItemID int, @IncludeMailboxes bit',
@ItemID, @IncludeMailboxes

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        /// <summary>
        /// Down makes no change, so a rollback keeps the procedure as Up set it.
        /// </summary>
        public override void Down()
        {
        }
    }
}
