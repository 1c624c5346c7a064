/*
 * Adds a nullable TwoFactorProvider column to ExchangeAccounts and carries it through the views
 * and procedures that read and write Exchange accounts. The script adds the column and then
 * recreates ExchangeAccountsDecrypted to expose it. Next it redefines the read procedure by
 * account name and the insert and update procedures. It then rebuilds
 * ExchangeAccountsDecryptedFull and GetExchangeAccount, which reads from that view. The full view
 * selects E.*, and SQL Server fixes that column list when a view is created, so the full view must
 * be recreated after the base view gains the column. A final, separate batch adds TaxesAmount to
 * EcInvoices.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator runs migrations in ascending version order and records each one once it is
    /// applied. Edits to this script therefore never reach databases that already have version
    /// 2047.
    /// </summary>
    [Migration(2047, "299 #142 - WebDAV - two-factor")]
    public class Migration2047 : Migration
    {
        public override void Up()
        {
            // The column add checks sys.columns first, and the views and most procedures are
            // dropped if present and then recreated. AddExchangeAccount is instead altered in
            // place, so it must already exist. The insert lowercases AccountName and
            // PrimaryEmailAddress before encrypting them, and fills UserPrincipalName and both
            // email hashes from the lowered primary address. UpdateExchangeAccount maps a
            // @MailboxPlanId of -1 to NULL and runs its UPDATE in a transaction, returning -1
            // after a rollback when @@ERROR is non-zero. It leaves UserPrincipalName and its hash
            // unchanged. GetExchangeAccount treats an @ItemID of 0 as matching any item.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'TwoFactorProvider' AND [object_id] = OBJECT_ID(N'ExchangeAccounts'))
	BEGIN
		ALTER TABLE [dbo].[ExchangeAccounts] ADD [TwoFactorProvider] NVARCHAR (255) NULL
	END
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'ExchangeAccountsDecrypted') DROP VIEW [dbo].[ExchangeAccountsDecrypted]
GO

CREATE VIEW [dbo].[ExchangeAccountsDecrypted]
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
FROM dbo.ExchangeAccounts 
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
TwoFactorProvider
FROM
ExchangeAccountsDecrypted
WHERE
UserPrincipalNameHash = @upnHash OR PrimaryEmailAddressHash = @upnHash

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
    @TwoFactorProvider nvarchar(128)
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
    TwoFactorProvider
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
    @TwoFactorProvider
)

SET @AccountID = SCOPE_IDENTITY()

EXEC CloseCYNEDEXKey
RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'UpdateExchangeAccount')
DROP PROCEDURE [dbo].[UpdateExchangeAccount]
GO

CREATE PROCEDURE [dbo].[UpdateExchangeAccount] 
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
    @TwoFactorProvider nvarchar(128)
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
    TwoFactorProvider=@TwoFactorProvider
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

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'ExchangeAccountsDecryptedFull')
	DROP VIEW [dbo].[ExchangeAccountsDecryptedFull]
Go

CREATE VIEW [dbo].[ExchangeAccountsDecryptedFull]
AS
SELECT
	E.*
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

IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'GetExchangeAccount')
DROP PROCEDURE [dbo].[GetExchangeAccount]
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
    E.TwoFactorProvider
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.AccountID = @AccountID
RETURN

EXEC CloseCYNEDEXKey
GO

IF NOT EXISTS(SELECT * FROM sys.columns 
    WHERE [name] = N'TaxesAmount' AND [object_id] = OBJECT_ID(N'EcInvoices'))
BEGIN
	ALTER TABLE dbo.EcInvoices ADD TaxesAmount decimal(18,2);
END
GO
");
        }

        /// <summary>
        /// There is no reverse script, so the added columns and the redefined views and procedures
        /// stay in place.
        /// </summary>
        public override void Down()
        {
            // Throwing makes any attempt to step below version 2047 fail instead of silently doing
            // nothing.
            throw new System.NotSupportedException();
        }
    }
}
