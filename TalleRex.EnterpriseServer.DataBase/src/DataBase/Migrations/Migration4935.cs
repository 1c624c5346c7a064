/*
 * Redefines two more account-listing procedures so that the location restriction for limited peer
 * users covers type 21 as well as 1, 7 and 11. Up runs both ALTER PROCEDURE scripts through
 * Execute.Sql in order. Each procedure opens CYNEDEXKey before it reads ExchangeAccountsDecrypted
 * and closes it before returning.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4935, "#16206: GetExchangeAccounts, SearchExchangeAccounts - peer filter covers 21")]
    public class Migration4935 : Migration
    {
        /// <summary>
        /// The two scripts alter different procedures and do not depend on each other, so their
        /// order here does not change the result.
        /// </summary>
        public override void Up()
        {
            // GetExchangeAccounts applies the peer rule with joins rather than dynamic SQL. The
            // Users join yields a row only for a peer with PeerAllLocations=0, and
            // PeerUserLocations matches only the actor's own locations. An account passes if that
            // Users row is absent, if its type (NULL read as -1) is not 1, 7, 21 or 11, or if its
            // location matched. A NULL @AccountType returns every type, and rows are ordered by
            // DisplayName.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeAccounts]
(
	@ActorID int,
	@ItemID int,
	@AccountType int
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxPlanId,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.SamAccountName,
	E.IsO365Account,
	E.OrganizationLocationId,
	E.AccountStatus,
	E.AzureObjectId
FROM
	ExchangeAccountsDecrypted  AS E
LEFT JOIN Users ON Users.UserID=@ActorID AND Users.IsPeer=1 AND ISNULL(Users.PeerAllLocations, cast(1 as bit)) = 0
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
LEFT JOIN PeerUserLocations ON PeerUserLocations.LocationId=E.OrganizationLocationId AND PeerUserLocations.UserId=@ActorID
WHERE
	E.ItemID = @ItemID AND
	(E.AccountType = @AccountType OR @AccountType IS NULL)
	AND (Users.UserID IS NULL OR ISNULL(E.AccountType, -1) NOT IN (1, 7, 21, 11) OR PeerUserLocations.LocationId IS NOT NULL)
ORDER BY DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO
");

            // SearchExchangeAccounts checks rights on the item's package when @ItemID is positive.
            // Otherwise it raises an error if any Exchange organization package owned by @UserId
            // fails the check, and it searches all of those organizations. The Include flags
            // select account types: mailboxes 1, shared 10, contacts 2, lists 3, rooms 5,
            // equipment 6 and security groups 8. These flags reach the dynamic SQL as
            // sp_executesql parameters, not as pasted text.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[SearchExchangeAccounts]
(
	@ActorID int,
	@ItemID int,
	@UserId int,
	@IncludeMailboxes bit,
	@IncludeSharedMailboxes bit,
	@IncludeContacts bit,
	@IncludeDistributionLists bit,
	@IncludeRooms bit,
	@IncludeEquipment bit,
	@IncludeSecurityGroups bit,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50)
)
AS
EXEC OpenCYNEDEXKey

IF (@ItemID > 0)
BEGIN
	DECLARE @PackageID int
	SELECT @PackageID = PackageID FROM ServiceItems
	WHERE ItemID = @ItemID

	-- check rights
	IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
	RAISERROR('You are not allowed to access this package', 16, 1)
END
ELSE
BEGIN
	IF EXISTS (SELECT Packages.PackageID
		FROM ServiceItems
		JOIN Packages ON Packages.PackageID = ServiceItems.PackageID
		JOIN Users ON Users.UserID = Packages.UserID
		JOIN ExchangeOrganizations ON ExchangeOrganizations.ItemID = ServiceItems.ItemID
		WHERE Users.UserID=@UserId AND dbo.CheckActorPackageRights(@ActorID,Packages.PackageID) = 0)
			RAISERROR('You are not allowed to access this package', 16, 1)
END
-- start
DECLARE @condition nvarchar(MAX)
SET @condition = '
((@IncludeMailboxes = 1 AND EA.AccountType = 1)
OR (@IncludeSharedMailboxes = 1 AND EA.AccountType = 10)
OR (@IncludeContacts = 1 AND EA.AccountType = 2)
OR (@IncludeDistributionLists = 1 AND EA.AccountType = 3)
OR (@IncludeRooms = 1 AND EA.AccountType = 5)
OR (@IncludeEquipment = 1 AND EA.AccountType = 6)
OR (@IncludeSecurityGroups = 1 AND EA.AccountType = 8)) '

IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND (ISNULL(EA.AccountType, -1) NOT IN (1, 7, 21, 11) OR ISNULL(EA.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+')) ';

IF (@ItemID > 0)
	SET @condition = @condition + ' AND EA.ItemID = @ItemID ' 
ELSE 
	SET @condition = @condition + ' AND EA.ItemID IN (SELECT ServiceItems.ItemID
FROM ServiceItems
JOIN Packages ON Packages.PackageID = ServiceItems.PackageID
JOIN Users ON Users.UserID = Packages.UserID
JOIN ExchangeOrganizations ON ExchangeOrganizations.ItemID = ServiceItems.ItemID
WHERE Users.UserID=@UserId) ' 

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
	EA.DisplayName,
	EA.PrimaryEmailAddress,
	EA.MailEnabledPublicFolder,
	EA.SubscriberNumber,
	EA.UserPrincipalName,
	isnull(SSL.Color, ''FFFFFF'') AS Color
FROM ExchangeAccountsDecrypted AS EA
LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
WHERE ' + @condition

print @sql

exec sp_executesql @sql, N'@ItemID int, @UserId int, @IncludeMailboxes bit, @IncludeSharedMailboxes bit,
	@IncludeContacts bit, @IncludeDistributionLists bit, @IncludeRooms bit, @IncludeEquipment bit, @IncludeSecurityGroups bit',
@ItemID, @UserId, @IncludeMailboxes, @IncludeSharedMailboxes, @IncludeContacts, @IncludeDistributionLists, @IncludeRooms, @IncludeEquipment, @IncludeSecurityGroups

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        /// <summary>
        /// No Down steps, so rolling back past 4935 leaves both procedures as Up defined them.
        /// </summary>
        public override void Down()
        {
        }
    }
}
