/*
 * Exposes each Exchange account's EmailSignatureId through the account views and the paged account
 * list, and redefines the procedure that stores it. Up sends one script. ExchangeAccountsDecrypted
 * decrypts the text columns with dbo.NewFieldDecrypt under a case-insensitive collation and passes
 * EmailSignatureId through. ExchangeAccountsDecryptedFull reads the column from that view, and
 * GetExchangeAccountsPaged selects it from the Full view. SetExchangeAccountEmailSignatureId
 * writes the value to ExchangeAccounts for one AccountID, and leaving @EmailSignatureId out stores
 * NULL. GO lines split the script into batches, which SQL Server requires because each ALTER VIEW
 * or ALTER PROCEDURE must open its own batch.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The runner applies migrations in ascending version order and records 3347 once it is
    /// applied, so this script runs after lower-numbered migrations and is not run again.
    /// </summary>
    [Migration(3347, "#10211: Signatures - show\\edit which users have signature")]
    public class Migration3347 : Migration
    {
        public override void Up()
        {
            // GetExchangeAccountsPaged joins its condition text and runs it with sp_executesql. It
            // returns the total match count first, then one page numbered by @SortColumn
            // (EA.DisplayName ASC if empty) and cut to rows @StartRow + 1 through @StartRow +
            // @MaximumRows; for example, StartRow 20 and MaximumRows 10 give rows 21 to 30.
            // @FilterValue is used as a LIKE pattern exactly as given, and without a filter column
            // it is tried on five name and address columns. A peer whose PeerAllLocations is 0
            // sees account types 1, 7, 11, 3 and 8 only in locations listed for them in
            // PeerUserLocations; other types, including NULL, are not limited.
            Execute.Sql(
                @"
ALTER VIEW [dbo].[ExchangeAccountsDecrypted]
AS
SELECT   
       [AccountID]
      ,[ItemID]
      ,[AccountType]
      ,[AccountName] = dbo.NewFieldDecrypt(AccountName) COLLATE Latin1_General_CI_AS
      ,[DisplayName] = dbo.NewFieldDecrypt(DisplayName) COLLATE Latin1_General_CI_AS
      ,[PrimaryEmailAddress] = dbo.NewFieldDecrypt(PrimaryEmailAddress) COLLATE Latin1_General_CI_AS
      ,[MailEnabledPublicFolder]
      ,[MailboxManagerActions]
      ,[SamAccountName] = dbo.NewFieldDecrypt(SamAccountName) COLLATE Latin1_General_CI_AS
      ,[CreatedDate]
      ,[MailboxPlanId]
      ,[SubscriberNumber] = dbo.NewFieldDecrypt(SubscriberNumber) COLLATE Latin1_General_CI_AS
      ,[UserPrincipalName] = dbo.NewFieldDecrypt(UserPrincipalName) COLLATE Latin1_General_CI_AS
      ,[ExchangeDisclaimerId]
      ,[ArchivingMailboxPlanID]
      ,[EnableArchiving]
      ,[O365WrongAccount]
      ,[AccountStatus]
      ,[LevelID]
      ,[IsVIP]
      ,[IsO365Account]
      ,[IsO365PasswordSynced]
      ,[JournalingRuleId]
      ,[OrganizationLocationId]
      ,[MailboxDeleted]
      ,[ExcludedFromIUReport]
      ,[AlternateEmailAddress] = dbo.NewFieldDecrypt(AlternateEmailAddress) COLLATE Latin1_General_CI_AS
      ,[AzureObjectId]
      ,[AccountNameHash]
      ,[PrimaryEmailAddressHash]
      ,[UserPrincipalNameHash]
      ,[TwoFactorProvider]
      ,[ExcludeFromMailchimpSync]
      ,[ScreenConnectAllowed]
      ,[DeviceProfileOverride]
      ,[IsBotAdmin]
      ,[AutoRenewPassword]
      ,[SavePasswordToVault]
      ,[ExcludeFromUsersWithoutManagerReport]
      ,[ExcludeFromMFACompliance]
      ,[ExclusionReasonMFACompliance]
      ,[ExclusionReasonMFAComplianceUpdatedBy]
      ,[ExclusionReasonMFAComplianceUpdatedOn]
      ,[ExcludeFromMFAEnforcement]
      ,[ExcludeFromBlockLegacyAuthentication]
      ,[EmailSignatureId]
FROM dbo.ExchangeAccounts
GO

ALTER VIEW [dbo].[ExchangeAccountsDecryptedFull]
AS
SELECT        E.AccountID, E.ItemID, E.AccountType, E.AccountName, E.DisplayName, E.PrimaryEmailAddress, E.MailEnabledPublicFolder, E.MailboxManagerActions, E.SamAccountName, E.CreatedDate, E.MailboxPlanId, 
                         E.SubscriberNumber, E.UserPrincipalName, E.ExchangeDisclaimerId, E.ArchivingMailboxPlanID, E.EnableArchiving, E.O365WrongAccount, E.AccountStatus, E.LevelID, E.IsVIP, E.IsO365Account, 
                         E.IsO365PasswordSynced, E.JournalingRuleId, E.OrganizationLocationId, E.MailboxDeleted, E.ExcludedFromIUReport, E.AlternateEmailAddress, E.AzureObjectId, E.AccountNameHash, 
                         E.PrimaryEmailAddressHash, E.UserPrincipalNameHash, E.TwoFactorProvider, E.ExcludeFromMailchimpSync, E.ScreenConnectAllowed, E.DeviceProfileOverride, E.AutoRenewPassword, 
                         E.SavePasswordToVault, E.ExcludeFromUsersWithoutManagerReport, CAST(CASE WHEN Lync.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsLyncUser, CAST(CASE WHEN RDS.AccountID IS NULL 
                         THEN 0 ELSE 1 END AS bit) AS IsRDSUser, CAST(CASE WHEN PassReset.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsPendingPassword, Loc.LocationName AS OrganizationLocationName, 
                         P.MailboxPlan, P.AllowLitigationHold, AP.MailboxPlan AS ArchivingMailboxPlan, E.IsBotAdmin, E.ExcludeFromMFACompliance, E.ExclusionReasonMFACompliance, 
                         E.ExclusionReasonMFAComplianceUpdatedBy, E.ExclusionReasonMFAComplianceUpdatedOn, E.ExcludeFromMFAEnforcement, E.ExcludeFromBlockLegacyAuthentication,
                         E.EmailSignatureId
FROM            dbo.ExchangeAccountsDecrypted AS E LEFT OUTER JOIN
                             (SELECT DISTINCT AccountID
                               FROM            dbo.LyncUsers) AS Lync ON Lync.AccountID = E.AccountID LEFT OUTER JOIN
                             (SELECT DISTINCT AccountID
                               FROM            dbo.RDSCollectionUsers) AS RDS ON RDS.AccountID = E.AccountID LEFT OUTER JOIN
                             (SELECT DISTINCT AccountID
                               FROM            dbo.ExchangeAccountPasswordResetState) AS PassReset ON PassReset.AccountID = E.AccountID LEFT OUTER JOIN
                         dbo.OrganizationLocations AS Loc ON Loc.ID = E.OrganizationLocationId LEFT OUTER JOIN
                         dbo.ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId LEFT OUTER JOIN
                         dbo.ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
GO

ALTER PROCEDURE [dbo].[GetExchangeAccountsPaged]
(
	@ActorID int,
	@ItemID int,
	@AccountTypes nvarchar(60),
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
RAISERROR('You are not allowed to access this package', 16, 1)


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
		EA.IsLyncUser,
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
		EA.ExcludeFromMFAEnforcement,
		EA.ExcludeFromBlockLegacyAuthentication,
		EA.JournalingRuleId,
		EA.EmailSignatureId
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

ALTER PROCEDURE [dbo].[SetExchangeAccountEmailSignatureId] 
(
	@AccountID int,
	@EmailSignatureId int = NULL
)
AS
UPDATE ExchangeAccounts 
SET	EmailSignatureId = @EmailSignatureId
WHERE AccountID = @AccountID
RETURN
GO
"
            );
        }

        /// <summary>
        /// Down has no reverse script, so migrating below 3347 fails here and the altered views and
        /// procedures stay as Up left them.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
