/*
 * Adds a nullable IsBotDebugEnabled flag to ExchangeAccounts and carries it through each layer
 * that reads or writes the bot admin flag. The stored column feeds ExchangeAccountsDecrypted,
 * which decrypts the text columns. ExchangeAccountsDecryptedFull builds on that view, adding
 * membership flags and location and plan names. GetExchangeAccount reads the Full view, while
 * GetExchangeAccountById reads the decrypted view directly. UpdateBotUserAdminStatus is the
 * writer, and it now takes the debug flag beside the admin flag. Each view and procedure is
 * rebuilt whole, so any column left out of these lists disappears from it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// In ExchangeAccountsDecryptedFull, each left join keeps accounts that have no match, and
    /// their location and plan names come back NULL. The Lync, RDS and password-reset subqueries
    /// use DISTINCT AccountID, so an account still gives one row when it has several matching rows.
    /// For example, an account in two RDS collections gives one row with IsRDSUser = 1, and an
    /// account in none gives 0. ExchangeMailboxPlans is joined twice: as P for the mailbox plan and
    /// as AP for the archiving plan, returned as ArchivingMailboxPlan.
    /// </summary>
    [Migration(4067, "#111004: Telrivan - add Enable Debug to tab on User Details page")]
    public class Migration4067 : Migration
    {
        /// <summary>
        /// GetExchangeAccountById matches on AccountID alone, with no item check, and returns only
        /// ExchangeAccountsDecrypted columns, so it has none of the Full view's derived fields such
        /// as IsLyncUser or OrganizationLocationName. GetExchangeAccount returns a chosen subset of
        /// the Full view, so a new Full-view column reaches its callers only when it is also added
        /// to that select list. Only GetExchangeAccount is created after SET ANSI_NULLS ON and SET
        /// QUOTED_IDENTIFIER ON. SQL Server stores both settings with a procedure when it is
        /// created, so the other objects take whatever settings the connection has.
        /// </summary>
        public override void Up()
        {
            // The column is added in its own batch first, because every later object references it
            // and would fail to compile without it. The view is dropped and recreated rather than
            // altered, so a missing view is created. Any permissions granted on the old view are
            // lost. ExchangeAccountsDecryptedFull selects from ExchangeAccountsDecrypted, so it is
            // altered only after that view is rebuilt. GetExchangeAccount reads the Full view, so
            // it comes last. The procedures open the key through OpenCYNEDEXKey before reading and
            // close it after, because the view decrypts its columns with NewFieldDecrypt. In both
            // UpdateBotUserAdminStatus and GetExchangeAccount, an @ItemID of 0 means the item
            // filter is skipped and only AccountID is matched. UpdateBotUserAdminStatus now sets
            // the admin and debug flags together, so callers must supply both values. Passing NULL
            // for @IsDebugEnabled clears the flag.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'IsBotDebugEnabled' AND [object_id] = OBJECT_ID(N'ExchangeAccounts'))
	BEGIN
		ALTER TABLE [dbo].[ExchangeAccounts] ADD [IsBotDebugEnabled] bit NULL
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
      ,[PeerId]
      ,[MfaPassed]
      ,[RdsToken]
      ,[RdsTokenExpirationDate]
      ,[IsBotDebugEnabled]
FROM dbo.ExchangeAccounts
GO

ALTER VIEW [dbo].[ExchangeAccountsDecryptedFull]
AS
SELECT E.AccountID, E.ItemID, E.AccountType, E.AccountName, E.DisplayName, E.PrimaryEmailAddress, E.MailEnabledPublicFolder, E.MailboxManagerActions, E.SamAccountName, E.CreatedDate, E.MailboxPlanId, 
       E.SubscriberNumber, E.UserPrincipalName, E.ExchangeDisclaimerId, E.ArchivingMailboxPlanID, E.EnableArchiving, E.O365WrongAccount, E.AccountStatus, E.LevelID, E.IsVIP, E.IsO365Account, 
       E.IsO365PasswordSynced, E.JournalingRuleId, E.OrganizationLocationId, E.MailboxDeleted, E.ExcludedFromIUReport, E.AlternateEmailAddress, E.AzureObjectId, E.AccountNameHash, 
       E.PrimaryEmailAddressHash, E.UserPrincipalNameHash, E.TwoFactorProvider, E.ExcludeFromMailchimpSync, E.ScreenConnectAllowed, E.DeviceProfileOverride, E.AutoRenewPassword, 
       E.SavePasswordToVault, E.ExcludeFromUsersWithoutManagerReport, CAST(CASE WHEN Lync.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsLyncUser, CAST(CASE WHEN RDS.AccountID IS NULL 
       THEN 0 ELSE 1 END AS bit) AS IsRDSUser, CAST(CASE WHEN PassReset.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsPendingPassword, Loc.LocationName AS OrganizationLocationName, 
       P.MailboxPlan, P.AllowLitigationHold, AP.MailboxPlan AS ArchivingMailboxPlan, E.IsBotAdmin, E.ExcludeFromMFACompliance, E.ExclusionReasonMFACompliance, 
       E.ExclusionReasonMFAComplianceUpdatedBy, E.ExclusionReasonMFAComplianceUpdatedOn, E.ExcludeFromMFAEnforcement, E.ExcludeFromBlockLegacyAuthentication,
       E.EmailSignatureId, E.PeerId, E.MfaPassed, E.IsBotDebugEnabled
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

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountById')
DROP PROCEDURE [dbo].[GetExchangeAccountById]
GO

CREATE PROCEDURE [dbo].[GetExchangeAccountById]	
(
	@Id int
)
AS
BEGIN
	exec dbo.OpenCYNEDEXKey;
	SELECT
	   [AccountID]
	  ,[ItemID]
      ,[AccountType]
      ,[AccountName]
      ,[DisplayName]
      ,[PrimaryEmailAddress]
      ,[MailEnabledPublicFolder]
      ,[MailboxManagerActions]
      ,[SamAccountName]
      ,[CreatedDate]
      ,[MailboxPlanId]
      ,[SubscriberNumber]
      ,[UserPrincipalName]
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
      ,[AlternateEmailAddress]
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
      ,[PeerId]
      ,[MfaPassed]      
      ,[IsBotDebugEnabled]
	FROM
		ExchangeAccountsDecrypted AS E
	WHERE	
		E.AccountID = @Id;
	exec dbo.CloseCYNEDEXKey;
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateBotUserAdminStatus')
DROP PROCEDURE [dbo].[UpdateBotUserAdminStatus]
GO

CREATE PROCEDURE [dbo].[UpdateBotUserAdminStatus]
(
    @ItemID int,
    @AccountID int,
    @IsAdmin bit,
    @IsDebugEnabled bit
)
AS
BEGIN
    EXEC OpenCYNEDEXKey
    UPDATE [dbo].[ExchangeAccounts]
    SET IsBotAdmin = @IsAdmin,
        IsBotDebugEnabled = @IsDebugEnabled
    WHERE
        (ItemID = @ItemID OR @ItemID = 0) AND
        AccountID = @AccountID

    EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'GetExchangeAccount')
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
	E.IsLyncUser,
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
	E.ExclusionReasonMFAComplianceUpdatedOn,
	E.ExcludeFromMFAEnforcement,
	E.ExcludeFromBlockLegacyAuthentication,
	E.PeerId,
    E.IsBotDebugEnabled
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.AccountID = @AccountID

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        /// <summary>
        /// Down makes no changes, so the column, views and procedures stay as Up built them after a
        /// rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
