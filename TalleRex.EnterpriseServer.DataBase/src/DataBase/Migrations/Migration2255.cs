/*
 * Drops and recreates SearchExchangeAccountsByTypes, which lists an item's accounts of the given
 * types from the decrypted view. It also returns each account's mailbox plan and a support-level
 * color. The item's package is resolved first and checked against the actor's rights. Every early
 * exit closes the key that was opened at the start before it returns.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2255, "#1943. Group - Azure sync members")]
    public class Migration2255 : Migration
    {
        public override void Up()
        {
            // When a peer user has PeerAllLocations explicitly set to 0, account types 1, 7 and 11
            // are shown only if their location appears in PeerUserLocations, with a NULL location
            // counting as -1. Other account types are not limited. A PrimaryEmailAddress filter,
            // unless @AccountTypes is exactly '2', searches every address in
            // ExchangeAccountEmailAddresses. Any other filter or sort column that fails the
            // character check raises an error. The sort check also allows spaces, so a value such
            // as 'EA.DisplayName DESC' passes. A missing support level gives the color 'FFFFFF'.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'SearchExchangeAccountsByTypes')
DROP PROCEDURE SearchExchangeAccountsByTypes
GO

/****** Object:  StoredProcedure [dbo].[GetLocationsIPAddresses]    Script Date: 6/15/2020 7:06:49 PM ******/
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[SearchExchangeAccountsByTypes]
(
	@ActorID int,
	@ItemID int,
	@AccountTypes nvarchar(30),
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
EXEC CloseCYNEDEXKey
RETURN
END

DECLARE @condition nvarchar(700)
SET @condition = 'EA.ItemID = @ItemID AND EA.AccountType IN (' + @AccountTypes + ')'

IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND (ISNULL(EA.AccountType, -1) NOT IN (1, 7, 11) OR ISNULL(EA.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+')) ';

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
AND @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn = 'PrimaryEmailAddress' AND @AccountTypes <> '2'
	BEGIN		
		SET @condition = @condition + ' AND EA.AccountID IN (SELECT EAEA.AccountID FROM ExchangeAccountEmailAddresses EAEA WHERE EAEA.EmailAddress LIKE @FilterValue)'
	END
	ELSE
	BEGIN		
		IF @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			EXEC CloseCYNEDEXKey
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	END
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'EA.DisplayName ASC'

IF @SortColumn LIKE '%[^a-zA-Z0-9_. ]%'
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

DECLARE @sql nvarchar(3500)
SET @sql = '
SELECT
	EA.AccountID,
	EA.ItemID,
	EA.AccountType,
	EA.AccountName,
	EA.DisplayName,
	EA.PrimaryEmailAddress,
	EA.MailEnabledPublicFolder,
	EA.MailboxPlanId,
	isnull(SSL.Color, ''FFFFFF'') AS Color,
	P.MailboxPlan, 
	EA.SubscriberNumber,
	EA.UserPrincipalName,
	EA.AzureObjectId,
	EA.ISO365Account
FROM
	ExchangeAccountsDecrypted  AS EA
	LEFT OUTER JOIN ExchangeMailboxPlans AS P ON EA.MailboxPlanId = P.MailboxPlanId
	LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
WHERE ' + @condition
	+ ' ORDER BY ' + @SortColumn

EXEC sp_executesql @sql, N'@ItemID int, @FilterValue nvarchar(50)', @ItemID, @FilterValue

EXEC CloseCYNEDEXKey
RETURN
GO");

        }

        /// <summary>
        /// Empty, so the procedure keeps this form after a rollback.
        /// </summary>
        public override void Down()
        {
        }

    }
}
