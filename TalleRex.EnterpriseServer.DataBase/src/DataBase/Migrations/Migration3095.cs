/*
 * Recreates GetExchangeAccountsPaged, which returns two result sets for one organization item: the
 * number of matching Exchange accounts, then one page of them in the requested order. It checks
 * the caller's rights to the item's package first. It then builds a WHERE condition as text from
 * the account types, peer location limits, the optional column filter, and the archiving, location
 * and user-status options. sp_executesql runs that text and binds @ItemID, @StartRow, @MaximumRows
 * and @FilterValue as parameters, so those names inside the condition must match its parameter
 * list. Every exit path pairs OpenCYNEDEXKey with CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// A peer user whose PeerAllLocations is 0 sees accounts of types 1, 7, 11, 3 and 8 only in the
	/// locations listed for them in PeerUserLocations; other types are unaffected, and a NULL
	/// PeerAllLocations counts as 1.
	/// </summary>
	[Migration(3095, "#3106: Active Users - optimize filter drop downs")]
	public class Migration3095 : Migration
	{
		public override void Up()
		{
			// A filter column becomes a bracketed name through PARSENAME and QUOTENAME:
			// 'EA.DisplayName' gives '[EA].[DisplayName]', 'Status' gives '[Status]', and a name
			// with more than two parts gives NULL, so no filter is added. The value is never
			// spliced in; it is bound as @FilterValue. PrimaryEmailAddress is handled apart unless
			// @AccountTypes is exactly '2', and then it matches any address in
			// ExchangeAccountEmailAddresses. An @OrganizationLocationId of 0 selects accounts with
			// no location, a positive value selects one location, and a negative value adds no
			// location filter. @UserStatus values not listed add nothing.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountsPaged')
DROP PROCEDURE [dbo].[GetExchangeAccountsPaged]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountsPaged]
(
	@ActorID int,
	@ItemID int,
	@AccountTypes nvarchar(30),
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Archiving bit,
	@OrganizationLocationId int,
	@UserStatus int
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

IF @AccountTypes LIKE '%[^0-9, ]%'
BEGIN
	RAISERROR('Invalid account types', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

DECLARE @condition nvarchar(700)
SET @condition = '
EA.AccountType IN (' + @AccountTypes + ')
AND EA.ItemID = @ItemID
'


IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND (ISNULL(EA.AccountType, -1) NOT IN (1, 7, 11, 3, 8) OR ISNULL(EA.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+')) ';

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
AND @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn = 'PrimaryEmailAddress' AND @AccountTypes <> '2'
	BEGIN		
		SET @condition = @condition + ' AND EA.AccountID IN (SELECT EAEA.AccountID FROM ExchangeAccountEmailAddresses EAEA WHERE EAEA.EmailAddress LIKE @FilterValue)'
	END
	ELSE
	BEGIN		
		DECLARE @QuotedFilterColumn nvarchar(300) = CASE
			WHEN PARSENAME(@FilterColumn, 3) IS NOT NULL THEN NULL
			WHEN PARSENAME(@FilterColumn, 2) IS NULL THEN QUOTENAME(PARSENAME(@FilterColumn, 1))
			ELSE QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.' + QUOTENAME(PARSENAME(@FilterColumn, 1)) END
		IF @QuotedFilterColumn IS NOT NULL
			SET @condition = @condition + ' AND ' + @QuotedFilterColumn + ' LIKE @FilterValue'
	END
END

if @Archiving = 1
BEGIN
	SET @condition = @condition + ' AND (EA.ArchivingMailboxPlanId > 0) ' 
END

if @OrganizationLocationId = 0
BEGIN		
	SET @condition = @condition + ' AND (EA.OrganizationLocationId is NULL OR EA.OrganizationLocationId = 0) ' 
END
ELSE if @OrganizationLocationId > 0
BEGIN
	SET @condition = @condition + ' AND (EA.OrganizationLocationId = ' + Cast(@OrganizationLocationId as nvarchar(MAX)) + ') ' 
END

IF @UserStatus = 3 /*Users with Office365*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.IsO365Account, 0) = 1'
END
ELSE IF @UserStatus = 4 /*Users without Office365*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.IsO365Account, 0) = 0'
END
ELSE IF @UserStatus = 5 /*Users with RDS*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.IsRDSUser, 0) = 1'
END
ELSE IF @UserStatus = 6 /*Users without service level*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.LevelId, 0) = 0'
END
ELSE IF @UserStatus = 10 /*Users without RDS*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.IsRDSUser, 0) = 0'
END
ELSE IF @UserStatus = 707 /*Users with service level*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.LevelId, 0) > 0'
END

DECLARE @SortDirection nvarchar(5) = ''
DECLARE @SortExpression nvarchar(300)
SET @SortColumn = LTRIM(RTRIM(ISNULL(@SortColumn, '')))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

SET @SortExpression = CASE
	WHEN @SortColumn = '' OR PARSENAME(@SortColumn, 3) IS NOT NULL THEN NULL
	WHEN PARSENAME(@SortColumn, 2) IS NULL THEN QUOTENAME(PARSENAME(@SortColumn, 1))
	ELSE QUOTENAME(PARSENAME(@SortColumn, 2)) + '.' + QUOTENAME(PARSENAME(@SortColumn, 1)) END

IF @SortExpression IS NULL
	SET @SortExpression = 'EA.DisplayName ASC'
ELSE
	SET @SortExpression = @SortExpression + @SortDirection

DECLARE @joincondition nvarchar(700)
	SET @joincondition = ', isnull(SSL.Color, ''FFFFFF'') AS Color, CASE WHEN SSF.ID IS NULL THEN ''FALSE'' ELSE ''TRUE'' END AS IsExistFolder
	FROM ExchangeAccountsDecryptedFull AS EA
	LEFT OUTER JOIN StorageSpaceFolders AS SSF ON EA.AccountID = SSF.AccountID
	LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
	'

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(EA.AccountID) FROM ExchangeAccountsDecryptedFull AS EA
WHERE ' + @condition + ';

WITH Accounts AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
		EA.AccountID,
		EA.ItemID,
		EA.AccountType,
		EA.AccountName,
		EA.DisplayName,
		EA.PrimaryEmailAddress,
		EA.MailEnabledPublicFolder,
		EA.MailboxManagerActions,
		EA.SamAccountName,
		EA.MailboxPlanId,
		EA.MailboxPlan,
		EA.AllowLitigationHold,
		EA.SubscriberNumber,
		EA.UserPrincipalName,
		EA.ArchivingMailboxPlanID, 
		EA.ArchivingMailboxPlan,
		EA.EnableArchiving,
		EA.IsO365Account,
		EA.IsO365PasswordSynced,
		EA.LevelID,
		EA.O365WrongAccount,
		EA.IsVIP,
        EA.MailboxDeleted,
		EA.OrganizationLocationId,
		EA.AccountStatus,
		EA.ExcludedFromIUReport,
		EA.AlternateEmailAddress,
		EA.AzureObjectId,
		EA.CrmUserId,
		EA.IsOCSUser,
		EA.IsLyncUser,
		EA.IsBlackBerryUser,
		EA.IsRDSUser,
		EA.IsPendingPassword,
		EA.OrganizationLocationName,
		EA.ExcludeFromMailchimpSync,
        EA.ScreenConnectAllowed,
        EA.DeviceProfileOverride,
		EA.AutoRenewPassword,
		EA.SavePasswordToVault,
		EA.ExcludeFromUsersWithoutManagerReport,
		EA.ExcludeFromMFACompliance,
		EA.ExclusionReasonMFACompliance,
		EA.ExclusionReasonMFAComplianceUpdatedBy,
		EA.ExclusionReasonMFAComplianceUpdatedOn
	' + @joincondition +
	' WHERE ' + @condition + '
)

SELECT * FROM Accounts
WHERE Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows
'

print @sql

exec sp_executesql @sql, N'@ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@ItemID, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
RETURN
GO
");
		}

		public override void Down()
		{
		}
	}
}
