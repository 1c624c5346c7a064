/*
 * Adds four MFA-compliance exclusion columns to dbo.ExchangeAccounts, a procedure that writes
 * them, and exposes them through the two account views and the account read procedures. Everything
 * runs as one T-SQL script from Up, and the GO lines split it into batches because each CREATE
 * PROCEDURE and ALTER VIEW must start its own batch. Order inside the script matters: the columns
 * exist before ExchangeAccountsDecrypted selects them, and that view is altered before
 * ExchangeAccountsDecryptedFull, which reads from it, and before the procedures that read from
 * either view. GetExchangeAccount, GetExchangeAccountByPrimaryMail and
 * GetExchangeAccountByUserPrincipalName treat an ItemID of 0 as any item, and the name lookups
 * compare a stored hash column with CYNEDEXHash of the lowercased input.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 3019 places this migration in FluentMigrator's ascending version order, and once it
    /// has been applied the runner records that version so Up is not run again on the same
    /// database.
    /// </summary>
    [Migration(3019, "#2410. EMS Compliance Report. Additional Changes.  Exclude users from MFA Report")]
    public class Migration3019 : Migration
    {
        /// <summary>
        /// Each of the four column additions is guarded by a sys.columns check, so a database that
        /// already has a column skips just that step. ExcludeFromMFACompliance is NOT NULL with
        /// DEFAULT(0), so existing rows read as not excluded, while the reason, updater id and
        /// timestamp start as NULL. UpdateExchangeAccountExclusionReasonData sets all four in one
        /// UPDATE keyed by AccountID and stamps UpdatedOn with the server's GETDATE(), not a caller
        /// value. An unknown AccountID updates no rows and raises no error. Every procedure here is
        /// dropped if present and recreated, so the text in this script replaces any earlier body.
        /// </summary>
        public override void Up()
        {
            // GetExchangeAccountsPaged first checks CheckActorPackageRights for the item's
            // package, then builds a WHERE text that sp_executesql runs. Account types match by
            // wrapping both sides in commas: '1, 7' becomes ',1,7,', which matches type 7 through
            // '%,7,%'. Filter and sort names must be columns of ExchangeAccountsDecryptedFull,
            // optionally prefixed EA., or an error is raised and it returns. 'EA.DisplayName DESC'
            // splits into ' DESC' and DisplayName. Location 0 keeps unassigned accounts, a
            // positive id keeps that location, and a negative id adds no location filter. It
            // returns the total count, then rows StartRow+1 to StartRow+MaximumRows, for example
            // rows 21 to 30 for 20 and 10.
            Execute.Sql(@"--add new column to table
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExcludeFromMFACompliance' AND Object_ID = Object_ID(N'dbo.ExchangeAccounts'))
BEGIN
	ALTER TABLE [dbo].[ExchangeAccounts]
	ADD ExcludeFromMFACompliance BIT NOT NULL DEFAULT(0)
END
GO

IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExclusionReasonMFACompliance' AND Object_ID = Object_ID(N'dbo.ExchangeAccounts'))
BEGIN
	ALTER TABLE [dbo].[ExchangeAccounts]
	ADD ExclusionReasonMFACompliance NVARCHAR(1024) NULL
END
GO

IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExclusionReasonMFAComplianceUpdatedBy' AND Object_ID = Object_ID(N'dbo.ExchangeAccounts'))
BEGIN
	ALTER TABLE [dbo].[ExchangeAccounts]
	ADD ExclusionReasonMFAComplianceUpdatedBy int NULL
END
GO

IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExclusionReasonMFAComplianceUpdatedOn' AND Object_ID = Object_ID(N'dbo.ExchangeAccounts'))
BEGIN
	ALTER TABLE [dbo].[ExchangeAccounts]
	ADD ExclusionReasonMFAComplianceUpdatedOn datetime NULL
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExchangeAccountExclusionReasonData')
DROP PROCEDURE [dbo].[UpdateExchangeAccountExclusionReasonData]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[UpdateExchangeAccountExclusionReasonData]
(
	@AccountID int,
	@ExcludeFromMFACompliance bit,
	@ExclusionReasonMFACompliance nvarchar(1024),
	@ExclusionReasonMFAComplianceUpdatedBy int
)
AS
BEGIN
	UPDATE [dbo].[ExchangeAccounts]
	SET ExcludeFromMFACompliance = @ExcludeFromMFACompliance,
		ExclusionReasonMFACompliance = @ExclusionReasonMFACompliance,
		ExclusionReasonMFAComplianceUpdatedBy = @ExclusionReasonMFAComplianceUpdatedBy,
		ExclusionReasonMFAComplianceUpdatedOn = GETDATE()
	WHERE AccountID = @AccountID
END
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
	  ,[IsBotAdmin]
	  ,[AutoRenewPassword]
	  ,[SavePasswordToVault]
	  ,[ExcludeFromUsersWithoutManagerReport]
	  ,[ExcludeFromMFACompliance]
	  ,[ExclusionReasonMFACompliance]
      ,[ExclusionReasonMFAComplianceUpdatedBy]
	  ,[ExclusionReasonMFAComplianceUpdatedOn]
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
	,E.[AutoRenewPassword]
	,E.[SavePasswordToVault]
	,E.[ExcludeFromUsersWithoutManagerReport]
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
	,E.[IsBotAdmin]
	,E.[ExcludeFromMFACompliance]
	,E.[ExclusionReasonMFACompliance]
    ,E.[ExclusionReasonMFAComplianceUpdatedBy]
	,E.[ExclusionReasonMFAComplianceUpdatedOn]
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


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccount')
DROP PROCEDURE [dbo].[GetExchangeAccount]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetExchangeAccount] 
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
    E.DeviceProfileOverride,
	E.IsBotAdmin,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.AccountID = @AccountID

EXEC CloseCYNEDEXKey
RETURN
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByAccountName')
DROP PROCEDURE [dbo].[GetExchangeAccountByAccountName]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountByAccountName] 
(
	@ItemID int,
	@AccountName nvarchar(300)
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
	E.IsO365Account,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID, 
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving,
	E.AzureObjectId,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn
FROM
	ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId	
LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	E.ItemID = @ItemID AND
	E.AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName))

EXEC CloseCYNEDEXKey
RETURN
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByAzureObjectId')
DROP PROCEDURE [dbo].[GetExchangeAccountByAzureObjectId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountByAzureObjectId]
(
	@AzureObjectId nvarchar(max)
)
AS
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
	E.IsO365Account,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID, 
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving,
	E.AzureObjectId,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn
FROM
	ExchangeAccountsDecrypted AS E
	LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId	
	LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	E.AzureObjectId = @AzureObjectId
RETURN
GO




IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountById')
DROP PROCEDURE [dbo].[GetExchangeAccountById]
GO


SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountById]	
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
		E.ExclusionReasonMFAComplianceUpdatedOn
	FROM
		ExchangeAccountsDecrypted AS E
	WHERE	
		E.AccountID = @Id;
	exec dbo.CloseCYNEDEXKey;
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByPrimaryMail')
DROP PROCEDURE [dbo].[GetExchangeAccountByPrimaryMail]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountByPrimaryMail] 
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
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.PrimaryEmailAddress = @PrimaryMail

EXEC CloseCYNEDEXKey
RETURN
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByUserPrincipalName')
DROP PROCEDURE [dbo].[GetExchangeAccountByUserPrincipalName]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountByUserPrincipalName]
(
	@UserPrincipalName nvarchar(300),
	@ItemId int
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
	E.IsO365Account,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID, 
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn
FROM
	ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId	
LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	(@ItemId=0 OR E.ItemID = @ItemId) AND
	E.UserPrincipalNameHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

EXEC CloseCYNEDEXKey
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
	@OrganizationLocationId int
)
AS
EXEC OpenCYNEDEXKey

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)


DECLARE @condition nvarchar(MAX)
SET @condition = '
(N'','' + REPLACE(@AccountTypes, N'' '', N'''') + N'','') LIKE (N''%,'' + CAST(EA.AccountType AS nvarchar(10)) + N'',%'')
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
		DECLARE @FilterColumnName sysname
		SELECT @FilterColumnName = c.name FROM sys.columns AS c
		WHERE c.object_id = OBJECT_ID(N'dbo.ExchangeAccountsDecryptedFull')
		AND c.name = PARSENAME(@FilterColumn, 1)
		AND PARSENAME(@FilterColumn, 3) IS NULL
		AND ISNULL(PARSENAME(@FilterColumn, 2), N'EA') = N'EA'

		IF @FilterColumnName IS NULL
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

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END
ELSE IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END

DECLARE @SortColumnName sysname
SELECT @SortColumnName = c.name FROM sys.columns AS c
WHERE c.object_id = OBJECT_ID(N'dbo.ExchangeAccountsDecryptedFull')
AND c.name = PARSENAME(@SortColumn, 1)
AND PARSENAME(@SortColumn, 3) IS NULL
AND ISNULL(PARSENAME(@SortColumn, 2), N'EA') = N'EA'

IF @SortColumnName IS NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

DECLARE @joincondition nvarchar(700)
	SET @joincondition = ', isnull(SSL.Color, ''FFFFFF'') AS Color, CASE WHEN SSF.ID IS NULL THEN ''FALSE'' ELSE ''TRUE'' END AS IsExistFolder
	FROM ExchangeAccountsDecryptedFull AS EA
	LEFT OUTER JOIN StorageSpaceFolders AS SSF ON EA.AccountID = SSF.AccountID
	LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
	'

DECLARE @sql nvarchar(MAX)

set @sql = '
SELECT COUNT(EA.AccountID) FROM ExchangeAccountsDecryptedFull AS EA
WHERE ' + @condition + ';

WITH Accounts AS (
	SELECT ROW_NUMBER() OVER (ORDER BY EA.' + QUOTENAME(@SortColumnName) + @SortDirection + ') as Row,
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

exec sp_executesql @sql, N'@ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50), @AccountTypes nvarchar(30)',
@ItemID, @StartRow, @MaximumRows, @FilterValue, @AccountTypes

EXEC CloseCYNEDEXKey
RETURN
GO");
        }

        public override void Down()
        {
        }
    }
}
