/*
 * Drops and recreates three paging stored procedures. Each one turns its filter, sort and paging
 * arguments into a WHERE clause inside a dynamic SQL string and runs it with sp_executesql, so the
 * row bounds and filter value are passed as real parameters. Every procedure returns two result
 * sets, a total count of matching rows and then one page of them, so callers must read both in
 * that order. The exchange-accounts procedure also checks the actor's package rights and wraps its
 * work between OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator runs Up methods in ascending version order and records 3113 once it has been
    /// applied, so this script runs after lower versions and is not run again on a database that
    /// already has it.
    /// </summary>
    [Migration(3113, "#3180: Remove search drop down - part 2")]
    public class Migration3113 : Migration
    {
        /// <summary>
        /// The GO lines split the script into batches. CREATE PROCEDURE must be the first statement
        /// of its batch, so dropping a GO would make the create fail. Each DROP is guarded by a
        /// sys.objects lookup, so the script also works where the procedure is absent.
        /// </summary>
        public override void Up()
        {
            // GetAzureRateCardMetersPaged seeds the condition with 'RCM.Id > 0' so that each later
            // filter can be appended with ' AND '. With a filter column, the value is wrapped in %
            // wildcards, so 'west' matches 'eu-west-1'. Without one, the value is compared as
            // given against five columns, so the caller supplies any wildcards. An empty sort
            // falls back to RCM.Category ASC. The page keeps rows StartRow+1 to
            // StartRow+MaximumRows, so StartRow 20 and MaximumRows 10 give rows 21 to 30.
            Execute.Sql(@"

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAzureRateCardMetersPaged')
DROP PROCEDURE GetAzureRateCardMetersPaged
GO

CREATE PROCEDURE GetAzureRateCardMetersPaged (
	@FilterAdditionalExpression nvarchar(256) = '',
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50) = NULL,
	@StartRow int = 0,
	@MaximumRows int = 100
)
AS

DECLARE @condition nvarchar(700)
SET @Condition = 'RCM.Id > 0'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE ''%'' + @FilterValue + ''%'''
	ELSE
		SET @condition = @condition + '
			AND (Name LIKE @FilterValue
			OR Category LIKE @FilterValue
			OR Subcategory LIKE @FilterValue
			OR RCM.Region LIKE @FilterValue
			OR ResourceId LIKE @FilterValue)'
END
IF @FilterAdditionalExpression <> '' AND @FilterAdditionalExpression IS NOT NULL
BEGIN
	SET @condition = @condition + ' AND ' + @FilterAdditionalExpression
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'RCM.Category ASC'

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT 
	COUNT(RCM.Id)
FROM AzureRateCards RC
	JOIN AzureRateCardMeters RCM on RC.Id=RCM.RateCardId
	JOIN (SELECT MIN(Price) AS FirstPrice, MeterId FROM AzureRateCardMeterRates GROUP BY MeterId) RCMR on RCM.Id = RCMR.MeterId
WHERE ' + @condition + ';

WITH Meters AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
		RC.Currency,
		RC.Region as RateCardRegion,
		RCM.Id,
		RCM.ResourceId,
		RCM.EffectiveDate,
		RCM.Category,
		RCM.Subcategory,
		RCM.Name,
		RCM.Region,
		RCM.IncludedQuantity,
		RCM.Unit,
		RCMR.FirstPrice,
		RCMR.RatesCount,
		RCM.AddingTime
	FROM AzureRateCards RC
		JOIN AzureRateCardMeters RCM on RC.Id=RCM.RateCardId
		JOIN (SELECT MAX(Price) AS FirstPrice, COUNT(*) AS RatesCount, MeterId FROM AzureRateCardMeterRates GROUP BY MeterId) RCMR on RCM.Id = RCMR.MeterId
	WHERE ' + @condition + '
)

SELECT * FROM Meters
WHERE Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows
'

print @sql

exec sp_executesql @sql, N'@StartRow int, @MaximumRows int, @FilterValue nvarchar(50)', @StartRow, @MaximumRows, @FilterValue

RETURN
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetChocoPackagesPaged')
DROP PROCEDURE [dbo].[GetChocoPackagesPaged]
GO

CREATE PROCEDURE [dbo].[GetChocoPackagesPaged]
(
	@ItemID INT,
	@FilterColumn NVARCHAR(50),
	@FilterValue NVARCHAR(50),
	@SortColumn NVARCHAR(50),
	@StartRow INT,
	@MaximumRows INT,
	@Status INT
)
AS
-- build query and run it to the temporary table
DECLARE @sql NVARCHAR(2000)

SET @sql = '
DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows

DECLARE @ChocoPackages TABLE
(
	Position INT IDENTITY(0, 1),
	ID INT
)
INSERT INTO @ChocoPackages (ID)
SELECT
	CSP.ID
FROM [dbo].[ChocoSourcePackages] AS CSP
WHERE CSP.SourceID = @ItemID'

IF @Status IS NOT NULL
BEGIN
	SET @sql = @sql + ' AND Status = @Status'
END


IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @sql = @sql + ' AND ' + @FilterColumn + ' LIKE @FilterValue '
	ELSE
		SET @sql = @sql + ' AND Name LIKE @FilterValue '
END


IF ISNULL(@SortColumn, '') <> ''
BEGIN
	SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '
END

SET @sql = @sql + ' SELECT COUNT(ID) FROM @ChocoPackages;
SELECT
	CSP.*
FROM @ChocoPackages AS CP
INNER JOIN [dbo].[ChocoSourcePackages] AS CSP ON CSP.ID = CP.ID
WHERE CP.Position >= @StartRow AND CP.Position < @EndRow'

EXEC SP_EXECUTESQL @sql, N'@ItemID INT, @StartRow INT, @MaximumRows INT, @FilterValue NVARCHAR(50), @Status INT',
@ItemID, @StartRow, @MaximumRows, @FilterValue, @Status


RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountsPaged')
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


DECLARE @condition nvarchar(700)
SET @condition = '
EA.AccountType IN (' + @AccountTypes + ')
AND EA.ItemID = @ItemID
'


IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND (ISNULL(EA.AccountType, -1) NOT IN (1, 7, 11, 3, 8) OR ISNULL(EA.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+')) ';

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		IF @FilterColumn = 'PrimaryEmailAddress' AND @AccountTypes <> '2'
		BEGIN		
			SET @condition = @condition + ' AND EA.AccountID IN (SELECT EAEA.AccountID FROM ExchangeAccountEmailAddresses EAEA WHERE EAEA.EmailAddress LIKE @FilterValue)'
		END
		ELSE
		BEGIN		
			SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
		END
	END
	ELSE BEGIN
		SET @condition = @condition + '
			AND (DisplayName LIKE @FilterValue
			OR AccountName LIKE @FilterValue
			OR UserPrincipalName LIKE @FilterValue
			OR SubscriberNumber LIKE @FilterValue
			OR PrimaryEmailAddress LIKE @FilterValue)'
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

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'EA.DisplayName ASC'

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
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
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
		EA.ExclusionReasonMFAComplianceUpdatedOn,
		EA.ExcludeFromMFAEnforcement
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

        /// <summary>
        /// Down always throws, so a rollback that reaches this version stops here with an error.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
