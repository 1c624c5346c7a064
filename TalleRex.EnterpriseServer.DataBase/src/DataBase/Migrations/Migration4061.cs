/*
 * Adds a nullable RDS token column and a matching expiration date column to ExchangeAccounts, then
 * exposes both through the ExchangeAccountsDecrypted view. Each column is added only when
 * INFORMATION_SCHEMA shows it is missing, so running Up again does not fail on the ALTER TABLE.
 * The view is altered in a later batch, after the columns exist, because a view that names a
 * missing column would not compile.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator orders and records migrations by the number 4061, and the text is only the
    /// description.
    /// </summary>
    [Migration(4061, "#10967: [WebDav] Missing Apps Post Microsoft Sign-In on WebDav Portal")]
    public class Migration4061 : Migration
    {
        public override void Up()
        {
            // ALTER VIEW replaces the whole definition, so the select list must repeat every
            // earlier column, and any column left out here would disappear from the view. Text
            // columns go through NewFieldDecrypt and get a case-insensitive Latin1 collation.
            // Hash, flag and the two new token columns are passed through unchanged. ALTER VIEW
            // fails if the view does not already exist.
            Execute.Sql(@"IF NOT EXISTS (
	SELECT * FROM INFORMATION_SCHEMA.COLUMNS
    WHERE TABLE_SCHEMA = 'dbo'
	AND TABLE_NAME = 'ExchangeAccounts'
	AND COLUMN_NAME = 'RdsToken'
)
BEGIN
    ALTER TABLE [dbo].[ExchangeAccounts] ADD RdsToken nvarchar(255) NULL;
END
GO

IF NOT EXISTS (
	SELECT * FROM INFORMATION_SCHEMA.COLUMNS
    WHERE TABLE_SCHEMA = 'dbo'
	AND TABLE_NAME = 'ExchangeAccounts'
	AND COLUMN_NAME = 'RdsTokenExpirationDate'
)
BEGIN
    ALTER TABLE [dbo].[ExchangeAccounts] ADD RdsTokenExpirationDate DateTime NULL;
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
      ,[ExcludeFromMFAEnforcement]
      ,[ExcludeFromBlockLegacyAuthentication]
      ,[EmailSignatureId]
      ,[PeerId]
      ,[MfaPassed]
      ,[RdsToken]
      ,[RdsTokenExpirationDate]
FROM dbo.ExchangeAccounts
GO
");
        }

        /// <summary>
        /// Down makes no changes, so rolling back leaves the columns and the view as Up left them.
        /// </summary>
        public override void Down()
        {
        }
    }
}
