/*
 * Adds two columns to ExchangeAccounts and carries them through the views and procedures redefined
 * here: a bit column that existing rows get as 0, and a nullable int column that existing rows get
 * as NULL. Data flows from ExchangeAccounts into ExchangeAccountsDecrypted, which decrypts the
 * encrypted text columns with dbo.NewFieldDecrypt. It then flows into
 * ExchangeAccountsDecryptedFull, which adds membership flags, location and plan names by LEFT
 * JOIN. The read procedures select from these views, while the add and update procedures write the
 * table directly and encrypt and hash text on the way in. The whole change is one SQL script run
 * by Up, and Down cannot undo it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending order of this version number and records each
    /// version it applies, so on a given database Up runs once, after every migration with a lower
    /// number; the second argument is the description stored with that version.
    /// </summary>
    [Migration(2237, "#655 fix")]
    public class Migration2237 : Migration
    {
        /// <summary>
        /// The steps inside the script depend on each other: the columns must exist before the
        /// views name them, ExchangeAccountsDecrypted must expose them before
        /// ExchangeAccountsDecryptedFull selects them as E.[...], and the procedures read from
        /// those views. Only the column additions and the final table drop check first whether
        /// their target exists, so only they skip work already done; ALTER VIEW and ALTER PROCEDURE
        /// need their objects to exist, and GetFullExchangeAccountByAccountName is dropped and
        /// created anew. The GO lines split the text into batches, because SQL Server requires each
        /// CREATE or ALTER of a view or procedure to start its own batch.
        /// </summary>
        public override void Up()
        {
            // UpdateExchangeAccount stores a plan id of -1 as NULL, and a NULL sync-exclusion flag
            // keeps the stored value. GetExchangeAccount with @ItemID 0 matches the account under
            // any item. GetExchangeAccountsPaged accepts @AccountTypes containing only digits,
            // commas and spaces. It checks filter and sort names against columns of
            // ExchangeAccountsDecryptedFull and applies QUOTENAME: 'EA.DisplayName DESC' becomes
            // ORDER BY EA.[DisplayName] DESC. With @StartRow 20 and @MaximumRows 10, it returns
            // the total count and then rows 21 to 30. The account-name lookup hashes the
            // lowercased input and compares it with both stored hashes, so the rows need no
            // decryption.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM information_schema.columns  
 WHERE TABLE_NAME = 'ExchangeAccounts' AND COLUMN_NAME='ScreenConnectAllowed')
	ALTER TABLE ExchangeAccounts ADD ScreenConnectAllowed bit NOT NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT * FROM information_schema.columns  
 WHERE TABLE_NAME = 'ExchangeAccounts' AND COLUMN_NAME='DeviceProfileOverride')
	ALTER TABLE ExchangeAccounts ADD DeviceProfileOverride int NULL;
GO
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
FROM dbo.ExchangeAccounts 
GO

ALTER VIEW [dbo].[ExchangeAccountsDecryptedFull]
AS
SELECT
	E.AccountID
    ,E.[ItemID]
    ,E.[AccountType]
    ,E.[AccountName]
    ,E.[DisplayName]
    ,E.[PrimaryEmailAddress]
    ,E.[MailEnabledPublicFolder]
    ,E.[MailboxManagerActions]
    ,E.[SamAccountName]
    ,E.[CreatedDate]
    ,E.[MailboxPlanId]
    ,E.[SubscriberNumber]
    ,E.[UserPrincipalName]
    ,E.[ExchangeDisclaimerId]
    ,E.[ArchivingMailboxPlanID]
    ,E.[EnableArchiving]
    ,E.[O365WrongAccount]
    ,E.[AccountStatus]
    ,E.[LevelID]
    ,E.[IsVIP]
    ,E.[IsO365Account]
    ,E.[IsO365PasswordSynced]
    ,E.[JournalingRuleId]
    ,E.[OrganizationLocationId]
    ,E.[MailboxDeleted]
    ,E.[ExcludedFromIUReport]
    ,E.[AlternateEmailAddress]
    ,E.[AzureObjectId]
    ,E.[AccountNameHash]
    ,E.[PrimaryEmailAddressHash]
    ,E.[UserPrincipalNameHash]
    ,E.[TwoFactorProvider]
    ,E.[ExcludeFromMailchimpSync]
    ,E.[ScreenConnectAllowed]
    ,E.[DeviceProfileOverride]
	,CrmUserId = CRM.CRMUserGUID
	,IsOCSUser = Cast(CASE WHEN OCS.AccountID is NULL THEN 0 ELSE 1 END as bit)
	,IsLyncUser = Cast(CASE WHEN Lync.AccountID is NULL THEN 0 ELSE 1 END as bit)
	,IsBlackBerryUser = Cast(CASE WHEN Berry.AccountID is NULL THEN 0 ELSE 1 END as bit)
	,IsRDSUser = Cast(CASE WHEN RDS.AccountID is NULL THEN 0 ELSE 1 END as bit)
	,IsPendingPassword = Cast(CASE WHEN PassReset.AccountID is NULL THEN 0 ELSE 1 END as bit)
	,OrganizationLocationName = Loc.LocationName
	,MailboxPlan = P.MailboxPlan
	,AllowLitigationHold = P.AllowLitigationHold
	,ArchivingMailboxPlan = AP.MailboxPlan

FROM ExchangeAccountsDecrypted E
	LEFT JOIN (Select Distinct AccountId, CRMUserGUID From CRMUsers) CRM ON CRM.AccountID = E.AccountID
	LEFT JOIN (Select Distinct AccountId From OCSUsers) OCS ON OCS.AccountID = E.AccountID
	LEFT JOIN (Select Distinct AccountId From LyncUsers) Lync ON Lync.AccountID = E.AccountID
	LEFT JOIN (Select Distinct AccountId From BlackBerryUsers) Berry ON Berry.AccountID = E.AccountID
	LEFT JOIN (Select Distinct AccountId From RDSCollectionUsers) RDS ON RDS.AccountID = E.AccountID
	LEFT JOIN (Select Distinct AccountId From ExchangeAccountPasswordResetState) PassReset ON PassReset.AccountID = E.AccountID
	LEFT JOIN OrganizationLocations Loc ON Loc.ID = E.OrganizationLocationId
	LEFT JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
	LEFT JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId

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
	E.CrmUserId,
	E.IsOCSUser,
	E.IsLyncUser,
	E.IsBlackBerryUser,
	E.IsRDSUser,
	E.IsPendingPassword,
	E.OrganizationLocationName,
    E.TwoFactorProvider,
	E.ExcludeFromMailchimpSync,
    E.ScreenConnectAllowed,
    E.DeviceProfileOverride
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.AccountID = @AccountID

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
    @ScreenConnectAllowed bit,
    @DeviceProfileOverride int
)
AS
EXEC OpenCYNEDEXKey

BEGIN TRAN	
IF (@MailboxPlanId = -1) 
BEGIN
	SET @MailboxPlanId = NULL
END

UPDATE ExchangeAccounts SET
	AccountName = dbo.NewFieldEncrypt(LOWER(@AccountName)),
	DisplayName = dbo.NewFieldEncrypt(@DisplayName),
	PrimaryEmailAddress = dbo.NewFieldEncrypt(LOWER(@PrimaryEmailAddress)),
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
	AlternateEmailAddress = dbo.NewFieldEncrypt(@AlternateEmailAddress),
	AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName)),
	PrimaryEmailAddressHash = dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress)),
    TwoFactorProvider=@TwoFactorProvider,
	ExcludeFromMailchimpSync = case when @ExcludeFromMailchimpSync IS NULL THEN ExcludeFromMailchimpSync ELSE @ExcludeFromMailchimpSync END,
    ScreenConnectAllowed=@ScreenConnectAllowed,
    DeviceProfileOverride=@DeviceProfileOverride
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

ALTER PROCEDURE [dbo].[GetExchangeAccountsPaged]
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
	@OrganizationLocationId int
)
AS
EXEC OpenCYNEDEXKey

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

IF @AccountTypes IS NULL OR @AccountTypes LIKE '%[^0-9, ]%'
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
		DECLARE @FilterColumnName sysname = PARSENAME(@FilterColumn, 1)
		IF @FilterColumnName IS NULL OR COL_LENGTH('dbo.ExchangeAccountsDecryptedFull', @FilterColumnName) IS NULL
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			EXEC CloseCYNEDEXKey
			RETURN
		END
		SET @condition = @condition + ' AND EA.' + QUOTENAME(@FilterColumnName) + ' LIKE @FilterValue'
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
	
IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'EA.DisplayName ASC'

DECLARE @SortDirection nvarchar(4) = N'ASC'
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(@SortColumn) LIKE N'% DESC'
BEGIN
	SET @SortDirection = N'DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END
ELSE IF UPPER(@SortColumn) LIKE N'% ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 3))

DECLARE @SortColumnName sysname = PARSENAME(@SortColumn, 1)
IF @SortColumnName IS NULL OR COL_LENGTH('dbo.ExchangeAccountsDecryptedFull', @SortColumnName) IS NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

DECLARE @OrderBy nvarchar(300)
SET @OrderBy = N'EA.' + QUOTENAME(@SortColumnName) + N' ' + @SortDirection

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
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderBy + ') as Row,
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
        EA.DeviceProfileOverride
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
    @ScreenConnectAllowed bit,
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
    ScreenConnectAllowed,
    DeviceProfileOverride
)
VALUES
(
	@ItemID,
	@AccountType,
	dbo.NewFieldEncrypt(LOWER(@AccountName)),
	dbo.NewFieldEncrypt(@DisplayName),
	dbo.NewFieldEncrypt(LOWER(@PrimaryEmailAddress)),
	@MailEnabledPublicFolder,
	@MailboxManagerActions,
	dbo.NewFieldEncrypt(@SamAccountName),
	@MailboxPlanID,
	dbo.NewFieldEncrypt(@SubscriberNumber),
	dbo.NewFieldEncrypt(LOWER(@PrimaryEmailAddress)),
	dbo.NewFieldEncrypt(@AlternateEmailAddress),
	dbo.CYNEDEXHash(LOWER(@AccountName)),
	dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress)),
	dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress)),
    @TwoFactorProvider,
    @ScreenConnectAllowed,
    @DeviceProfileOverride
)

SET @AccountID = SCOPE_IDENTITY()

EXEC CloseCYNEDEXKey
RETURN

GO

IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'GetFullExchangeAccountByAccountName')
DROP PROCEDURE GetFullExchangeAccountByAccountName
GO
CREATE PROCEDURE [dbo].[GetFullExchangeAccountByAccountName] 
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
ScreenConnectAllowed,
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
");
        }
        /// <summary>
        /// Down always throws NotSupportedException, so a FluentMigrator rollback that reaches this
        /// version stops here, and the added columns, altered views and procedures, and dropped
        /// ExchangeAccountSettings table stay as Up left them.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
