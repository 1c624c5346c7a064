/*
 * Runs a one-way schema migration on SQL Server through FluentMigrator, which runs Up once for
 * version 4568. Up sends a single script that rewrites the two account views and the account
 * procedures so that none of them selects the removed column. The script also drops the account
 * settings table and rebuilds two hash indexes. It ends by removing the column's default
 * constraint and then the column itself. The order matters: every object that names the column is
 * redefined before the column goes, because a view or procedure still selecting it would fail once
 * it is gone. Down always throws, so the step cannot be rolled back.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// [ScreenConnect] Remove "Show ScreenConnect icons in WebDav" checkbox — control access via
	/// the Device Remote Access tab instead.
	///
	/// Drops the now-obsolete <c>ScreenConnectAllowed</c> column from <c>ExchangeAccounts</c> after redefining
	/// the views, stored procedures and indexes that referenced it and dropping the <c>ExchangeAccountSettings</c> table.
	/// </summary>
	[Migration(4568, "#13558: [ScreenConnect] Remove “Show ScreenConnect icons in WebDav” checkbox — control access via Device Remote Access tab")]
	public class Migration4568 : Migration
	{
		/// <summary>Updates the database.</summary>
		public override void Up()
		{
			// The GO lines split the script into batches, because SQL Server requires ALTER VIEW
			// and ALTER PROCEDURE to be the first statement in their batch. The views come before
			// the procedures, and ExchangeAccountsDecryptedFull reads from
			// ExchangeAccountsDecrypted, so that one is altered first as well. The table drop, the
			// two index drops and the column drop each sit behind an existence check, and the
			// ALTER statements simply replace the current definitions, so running the script again
			// on a database where some steps already ran gives the same end state. The rebuilt
			// hash indexes INCLUDE exactly the columns that GetSimpleExchangeAccount returns. A
			// lookup on UserPrincipalNameHash or PrimaryEmailAddressHash can therefore read those
			// values from the index. DropDefaultConstraint runs before DROP COLUMN because SQL
			// Server will not drop a column that still has a default constraint bound to it.
			Execute.Sql(@"
-- Views are redefined first so the procedures below bind against the up-to-date
-- definitions. This also repairs a DB left inconsistent by a prior partial run
-- (column ScreenConnectAllowed dropped but the views still referencing it).
ALTER VIEW [dbo].[ExchangeAccountsDecrypted]
AS
SELECT
       [AccountID]
      ,[ItemID]
      ,[AccountType]
      ,[AccountName] = dbo.NewFieldDecrypt(AccountName) COLLATE Latin1_General_CI_AS
      ,[DisplayName] = dbo.NewFieldDecrypt(DisplayName) COLLATE Latin1_General_CI_AS
      ,[PrimaryEmailAddress] = LTRIM(RTRIM(dbo.NewFieldDecrypt(PrimaryEmailAddress))) COLLATE Latin1_General_CI_AS
      ,[MailEnabledPublicFolder]
      ,[MailboxManagerActions]
      ,[SamAccountName] = dbo.NewFieldDecrypt(SamAccountName) COLLATE Latin1_General_CI_AS
      ,[CreatedDate]
      ,[MailboxPlanId]
      ,[SubscriberNumber] = dbo.NewFieldDecrypt(EA.SubscriberNumber) COLLATE Latin1_General_CI_AS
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
      ,[AlternateEmailAddress] = LTRIM(RTRIM(dbo.NewFieldDecrypt(AlternateEmailAddress))) COLLATE Latin1_General_CI_AS
      ,[AzureObjectId]
      ,[AccountNameHash]
      ,[PrimaryEmailAddressHash]
      ,[UserPrincipalNameHash]
      ,CASE WHEN EA.PeerId IS NULL THEN EA.TwoFactorProvider ELSE U.TwoFactorProvider END AS [TwoFactorProvider]
      ,[ExcludeFromMailchimpSync]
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
      ,[IgnoreOversizedMailboxCondition]
      ,[EmailSignatureId]
      ,[PeerId]
      ,EA.[MfaPassed]
      ,[RdsToken]
      ,[RdsTokenExpirationDate]
      ,[IsBotDebugEnabled]
      ,[DisabledTicketNumber]
      ,[DisabledReason]
      ,[DisabledByCustomer]
FROM dbo.ExchangeAccounts EA
LEFT JOIN Users U ON U.UserID = EA.PeerId
GO

 ALTER VIEW [dbo].[ExchangeAccountsDecryptedFull]
 AS
 SELECT E.AccountID, E.ItemID, E.AccountType, E.AccountName, E.DisplayName, E.PrimaryEmailAddress, E.MailEnabledPublicFolder, E.MailboxManagerActions, E.SamAccountName, E.CreatedDate, E.MailboxPlanId,
        E.SubscriberNumber, E.UserPrincipalName, E.ExchangeDisclaimerId, E.ArchivingMailboxPlanID, E.EnableArchiving, E.O365WrongAccount, E.AccountStatus, E.LevelID, E.IsVIP, E.IsO365Account,
        E.IsO365PasswordSynced, E.JournalingRuleId, E.OrganizationLocationId, E.MailboxDeleted, E.ExcludedFromIUReport, E.AlternateEmailAddress, E.AzureObjectId, E.AccountNameHash,
        E.PrimaryEmailAddressHash, E.UserPrincipalNameHash, E.TwoFactorProvider, E.ExcludeFromMailchimpSync, E.DeviceProfileOverride, E.AutoRenewPassword,
        E.SavePasswordToVault, E.ExcludeFromUsersWithoutManagerReport, CAST(CASE WHEN Lync.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsLyncUser, CAST(CASE WHEN RDS.AccountID IS NULL
        THEN 0 ELSE 1 END AS bit) AS IsRDSUser, CAST(CASE WHEN PassReset.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsPendingPassword, Loc.LocationName AS OrganizationLocationName,
        P.MailboxPlan, P.AllowLitigationHold, AP.MailboxPlan AS ArchivingMailboxPlan, E.IsBotAdmin, E.ExcludeFromMFACompliance, E.ExclusionReasonMFACompliance,
        E.ExclusionReasonMFAComplianceUpdatedBy, E.ExclusionReasonMFAComplianceUpdatedOn, E.ExcludeFromMFAEnforcement, E.ExcludeFromBlockLegacyAuthentication, E.IgnoreOversizedMailboxCondition,
        E.EmailSignatureId, E.PeerId, E.MfaPassed, E.IsBotDebugEnabled, E.DisabledTicketNumber, E.DisabledReason, E.DisabledByCustomer
 FROM
 dbo.ExchangeAccountsDecrypted AS E LEFT OUTER JOIN
 (SELECT DISTINCT AccountID
     FROM dbo.LyncUsers) AS Lync ON Lync.AccountID = E.AccountID LEFT OUTER JOIN
 (SELECT DISTINCT AccountID
     FROM dbo.RDSCollectionUsers) AS RDS ON RDS.AccountID = E.AccountID LEFT OUTER JOIN
 (SELECT DISTINCT AccountID
     FROM dbo.ExchangeAccountPasswordResetState) AS PassReset ON PassReset.AccountID = E.AccountID LEFT OUTER JOIN
 dbo.OrganizationLocations AS Loc ON Loc.ID = E.OrganizationLocationId LEFT OUTER JOIN
 dbo.ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId LEFT OUTER JOIN
 dbo.ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
 GO

 ALTER PROCEDURE [dbo].GetSimpleExchangeAccount
(
	@UserPrincipalName nvarchar(300),
	@SkipContact bit,
	@SkipDeletedUser bit
)
AS
EXEC OpenCYNEDEXKey

DECLARE @upnHash varbinary(64)
SET @upnHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

SELECT
AccountID,
ItemID,
AccountType,
AccountName,
DisplayName,
TwoFactorProvider,
DeviceProfileOverride,
IsO365Account,
IsO365PasswordSynced,
O365WrongAccount
FROM
ExchangeAccountsDecrypted
WHERE
(@SkipContact = 0 or AccountType <> 2) AND -- 2 = Contact
(@SkipDeletedUser = 0 or AccountType <> 11) AND -- 11 = Deleted User
(UserPrincipalNameHash = @upnHash OR PrimaryEmailAddressHash = @upnHash)


EXEC CloseCYNEDEXKey
RETURN
GO
 
 
 ALTER PROCEDURE [dbo].[GetFullExchangeAccountByAccountName] 
(
	@UserPrincipalName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @upnHash varbinary(64)
SET @upnHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

SELECT
AccountID,
ItemID,
AccountType,
AccountName,
DisplayName,
PrimaryEmailAddress,
MailEnabledPublicFolder,
MailboxManagerActions,
SamAccountName,
MailboxPlanId,
SubscriberNumber,
UserPrincipalName,
ArchivingMailboxPlanID,
EnableArchiving,
LevelID,
IsVIP,
IsO365Account,
IsO365PasswordSynced,
O365WrongAccount,
AccountStatus,
TwoFactorProvider,
DeviceProfileOverride
FROM
ExchangeAccountsDecrypted
WHERE
UserPrincipalNameHash = @upnHash OR PrimaryEmailAddressHash = @upnHash

EXEC CloseCYNEDEXKey
RETURN
GO

IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = N'ExchangeAccountSettings')
BEGIN
	DROP TABLE ExchangeAccountSettings 
END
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


 DECLARE @condition nvarchar(max)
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

 DECLARE @joincondition nvarchar(max)
     SET @joincondition = '
     FROM ExchangeAccountsDecryptedFull AS EA
     LEFT OUTER JOIN (select distinct AccountID from StorageSpaceFolders) AS SSF ON EA.AccountID = SSF.AccountID
     LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
     '

 DECLARE @sql nvarchar(max)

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
         EA.IgnoreOversizedMailboxCondition,
         EA.JournalingRuleId,
         EA.EmailSignatureId,
         EA.PeerId,
         EA.DisabledTicketNumber,
         EA.DisabledReason,
         EA.DisabledByCustomer,
         isnull(SSL.Color, ''FFFFFF'') AS Color, 
         CASE WHEN SSF.AccountID IS NULL THEN ''FALSE'' ELSE ''TRUE'' END AS IsExistFolder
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

ALTER PROCEDURE [dbo].[GetExchangeAccountByPrimaryMail] 
(
	@ItemID int,
	@PrimaryMail nvarchar(101)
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
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID, 
	E.ArchivingMailboxPlan,
	E.EnableArchiving,
	E.LevelID,
	E.IsVIP,
	E.IsO365Account,
	E.IsO365PasswordSynced,
	E.O365WrongAccount,
	E.OrganizationLocationId,
	E.AccountStatus,
	E.ExcludedFromIUReport,
	E.AlternateEmailAddress,
	E.AzureObjectId,
	E.IsLyncUser,
	E.IsRDSUser,
	E.IsPendingPassword,
	E.OrganizationLocationName,
	E.TwoFactorProvider,
	E.ExcludeFromMailchimpSync,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn,
	E.ExcludeFromMFAEnforcement,
	E.ExcludeFromBlockLegacyAuthentication,
	E.IgnoreOversizedMailboxCondition
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.PrimaryEmailAddress = @PrimaryMail

EXEC CloseCYNEDEXKey
RETURN
GO

 ALTER PROCEDURE [dbo].[GetExchangeAccount]
 (
     @ItemID int,
     @AccountID int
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
     E.MailboxManagerActions,
     E.SamAccountName,
     E.MailboxPlanId,
     E.MailboxPlan,
     E.SubscriberNumber,
     E.UserPrincipalName,
     E.ArchivingMailboxPlanID, 
     E.ArchivingMailboxPlan,
     E.EnableArchiving,
     E.LevelID,
     E.IsVIP,
     E.IsO365Account,
     E.IsO365PasswordSynced,
     E.O365WrongAccount,
     E.OrganizationLocationId,
     E.AccountStatus,
     E.ExcludedFromIUReport,
     E.AlternateEmailAddress,
     E.AzureObjectId,
     E.IsLyncUser,
     E.IsRDSUser,
     E.IsPendingPassword,
     E.OrganizationLocationName,
     E.TwoFactorProvider,
     E.ExcludeFromMailchimpSync,
     E.DeviceProfileOverride,
     E.IsBotAdmin,
     E.AutoRenewPassword,
     E.SavePasswordToVault,
     E.ExcludeFromUsersWithoutManagerReport,
     E.ExcludeFromMFACompliance,
     E.ExclusionReasonMFACompliance,
     E.ExclusionReasonMFAComplianceUpdatedBy,
     E.ExclusionReasonMFAComplianceUpdatedOn,
     E.ExcludeFromMFAEnforcement,
     E.ExcludeFromBlockLegacyAuthentication,
     E.IgnoreOversizedMailboxCondition,
     E.PeerId,
     E.IsBotDebugEnabled,
     E.DisabledTicketNumber,
     E.DisabledReason,
     E.DisabledByCustomer
 FROM
     ExchangeAccountsDecryptedFull AS E
 WHERE
     (E.ItemID = @ItemID OR @ItemID=0) AND
     E.AccountID = @AccountID

 EXEC CloseCYNEDEXKey
 RETURN
 GO

ALTER PROCEDURE [dbo].[AddExchangeAccount] 
(
	@AccountID int OUTPUT,
	@ItemID int,
	@AccountType int,
	@AccountName nvarchar(300),
	@DisplayName nvarchar(300),
	@PrimaryEmailAddress nvarchar(300),
	@MailEnabledPublicFolder bit,
	@MailboxManagerActions varchar(200),
	@SamAccountName nvarchar(100),
	@MailboxPlanID int,
	@SubscriberNumber nvarchar(32),
	@AlternateEmailAddress nvarchar(300),
    @TwoFactorProvider nvarchar(128),
    @DeviceProfileOverride int
)
AS
EXEC OpenCYNEDEXKey

INSERT INTO ExchangeAccounts
(
	ItemID,
	AccountType,
	AccountName,
	DisplayName,
	PrimaryEmailAddress,
	MailEnabledPublicFolder,
	MailboxManagerActions,
	SamAccountName,
	MailboxPlanId,
	SubscriberNumber,
	UserPrincipalName,
	AlternateEmailAddress,
	AccountNameHash,
    PrimaryEmailAddressHash,
    UserPrincipalNameHash,
    TwoFactorProvider,
    DeviceProfileOverride
)
VALUES
(
	@ItemID,
	@AccountType,
	dbo.NewFieldEncrypt(LOWER(@AccountName)),
	dbo.NewFieldEncrypt(@DisplayName),
	dbo.NewFieldEncrypt(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
	@MailEnabledPublicFolder,
	@MailboxManagerActions,
	dbo.NewFieldEncrypt(@SamAccountName),
	@MailboxPlanID,
	dbo.NewFieldEncrypt(@SubscriberNumber),
	dbo.NewFieldEncrypt(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
	dbo.NewFieldEncrypt(LTRIM(RTRIM(@AlternateEmailAddress))),
	dbo.CYNEDEXHash(LOWER(@AccountName)),
	dbo.CYNEDEXHash(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
	dbo.CYNEDEXHash(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
    @TwoFactorProvider,
    @DeviceProfileOverride
)

SET @AccountID = SCOPE_IDENTITY()

EXEC CloseCYNEDEXKey
RETURN

GO

ALTER PROCEDURE [dbo].[UpdateExchangeAccount]
(
	@AccountID int,
	@AccountName nvarchar(300),
	@DisplayName nvarchar(300),
	@PrimaryEmailAddress nvarchar(300),
	@AccountType int,
	@SamAccountName nvarchar(100),
	@MailEnabledPublicFolder bit,
	@MailboxManagerActions varchar(200),
	@MailboxPlanId int,
	@ArchivingMailboxPlanId int,
	@SubscriberNumber varchar(32),
	@EnableArchiving bit,
	@AccountStatus int,
	@ExcludedFromIUReport bit,
	@AlternateEmailAddress nvarchar(300),
    @TwoFactorProvider nvarchar(128),
	@ExcludeFromMailchimpSync bit,
    @DeviceProfileOverride int,
	@AutoRenewPassword bit,
	@SavePasswordToVault bit,
	@ExcludeFromUsersWithoutManagerReport bit,
	@DisabledTicketNumber nvarchar(120) = NULL,
	@DisabledReason nvarchar(MAX) = NULL
)
AS
EXEC OpenCYNEDEXKey

BEGIN TRAN	
IF (@MailboxPlanId = -1) 
BEGIN
	SET @MailboxPlanId = NULL
END

IF @DeviceProfileOverride IS NOT NULL AND EXISTS(SELECT TOP 1 1 FROM WinAgentSettings WHERE Id = @DeviceProfileOverride)
BEGIN
	UPDATE d SET SettingId=@DeviceProfileOverride
	FROM Device d
	JOIN deviceitemview div ON div.ID = d.ID
	WHERE div.CurrentUserId=@AccountID
END

UPDATE U set
	U.TwoFactorProvider=@TwoFactorProvider
FROM Users U
JOIN ExchangeAccounts A on a.PeerId = U.UserID
WHERE A.AccountID = @AccountID

UPDATE ExchangeAccounts SET
	AccountName = dbo.NewFieldEncrypt(LOWER(@AccountName)),
	DisplayName = dbo.NewFieldEncrypt(@DisplayName),
	PrimaryEmailAddress = dbo.NewFieldEncrypt(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
	MailEnabledPublicFolder = @MailEnabledPublicFolder,
	MailboxManagerActions = @MailboxManagerActions,	
	AccountType =@AccountType,
	SamAccountName = dbo.NewFieldEncrypt(@SamAccountName),
	MailboxPlanId = @MailboxPlanId,
	SubscriberNumber = dbo.NewFieldEncrypt(@SubscriberNumber),
	ArchivingMailboxPlanID = @ArchivingMailboxPlanId,
	EnableArchiving = @EnableArchiving,
	AccountStatus = @AccountStatus,
	ExcludedFromIUReport = @ExcludedFromIUReport,
	AlternateEmailAddress = dbo.NewFieldEncrypt(LTRIM(RTRIM(@AlternateEmailAddress))),
	AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName)),
	PrimaryEmailAddressHash = dbo.CYNEDEXHash(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
    TwoFactorProvider=@TwoFactorProvider,
	ExcludeFromMailchimpSync = case when @ExcludeFromMailchimpSync IS NULL THEN ExcludeFromMailchimpSync ELSE @ExcludeFromMailchimpSync END,
    DeviceProfileOverride=@DeviceProfileOverride,
	AutoRenewPassword = @AutoRenewPassword,
	SavePasswordToVault = @SavePasswordToVault,
	ExcludeFromUsersWithoutManagerReport = @ExcludeFromUsersWithoutManagerReport,
	DisabledTicketNumber = @DisabledTicketNumber,
	DisabledReason = @DisabledReason
WHERE
	AccountID = @AccountID

IF (@@ERROR <> 0 )
	BEGIN
		ROLLBACK TRANSACTION
		RETURN -1
	END
COMMIT TRAN

EXEC CloseCYNEDEXKey
RETURN
GO


ALTER PROCEDURE [dbo].[GetExchangeAccountById]	
(
	@Id int
)
AS
BEGIN
	exec dbo.OpenCYNEDEXKey;
	SELECT
		E.AccountID,
		E.ItemID,
		E.AccountType,
		E.AccountName,
		E.DisplayName,
		E.PrimaryEmailAddress,
		E.MailEnabledPublicFolder,
		E.MailboxManagerActions,
		E.SamAccountName,
		E.MailboxPlanId,
		E.SubscriberNumber,
		E.UserPrincipalName,
		E.ArchivingMailboxPlanID, 
		E.EnableArchiving,
		E.LevelID,
		E.IsVIP,
		E.IsO365Account,
		E.IsO365PasswordSynced,
		E.O365WrongAccount,
		E.OrganizationLocationId,
		E.AccountStatus,
		E.ExcludedFromIUReport,
		E.AlternateEmailAddress,
		E.AzureObjectId,
		E.AutoRenewPassword,
		E.SavePasswordToVault,
		E.ExcludeFromUsersWithoutManagerReport,
		E.ExcludeFromMFACompliance,
		E.ExclusionReasonMFACompliance,
		E.ExclusionReasonMFAComplianceUpdatedBy,
		E.ExclusionReasonMFAComplianceUpdatedOn,
		E.ExcludeFromMFAEnforcement,
		E.IgnoreOversizedMailboxCondition
	FROM
		ExchangeAccountsDecrypted AS E
	WHERE	
		E.AccountID = @Id;
	exec dbo.CloseCYNEDEXKey;
END
GO


IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_ExchangeAccounts_UserPrincipalNameHash')
BEGIN
	DROP INDEX [IX_ExchangeAccounts_UserPrincipalNameHash] ON [dbo].[ExchangeAccounts]
END
GO

CREATE NONCLUSTERED INDEX [IX_ExchangeAccounts_UserPrincipalNameHash] ON [dbo].[ExchangeAccounts]
(
	[UserPrincipalNameHash] ASC
)
INCLUDE([AccountID],[ItemID],[AccountType],[AccountName],[DisplayName],[O365WrongAccount],[IsO365Account],[IsO365PasswordSynced],[TwoFactorProvider],[DeviceProfileOverride]) 
WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
GO

IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_ExchangeAccounts_PrimaryEmailAddressHash')
BEGIN
	DROP INDEX [IX_ExchangeAccounts_PrimaryEmailAddressHash] ON [dbo].[ExchangeAccounts]
END
GO

CREATE NONCLUSTERED INDEX [IX_ExchangeAccounts_PrimaryEmailAddressHash] ON [dbo].[ExchangeAccounts]
(
	[PrimaryEmailAddressHash] ASC
)
INCLUDE([AccountID],[ItemID],[AccountType],[AccountName],[DisplayName],[O365WrongAccount],[IsO365Account],[IsO365PasswordSynced],[TwoFactorProvider],[DeviceProfileOverride]) 
WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
GO

exec dbo.DropDefaultConstraint @table = 'ExchangeAccounts', @column = 'ScreenConnectAllowed'
GO
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ExchangeAccounts' AND COLUMN_NAME = 'ScreenConnectAllowed')
BEGIN
    ALTER TABLE ExchangeAccounts DROP COLUMN ScreenConnectAllowed
END
GO



");
		}
		
		/// <summary>Not reversible.</summary>
		public override void Down()
		{
			// Rolling back past this version always stops here with NotSupportedException. Once
			// DROP COLUMN has run, the column's values are no longer in the table, so Down has
			// nothing to restore them from.
			throw new System.NotSupportedException("Migration 4568 cannot be reverted.");
		}
	}
}
