/*
 * Adds a nullable bit ForwardingEnabled column to ExchangeAccounts and republishes the two
 * decrypted account views so that they expose it. The three batches must run in this order.
 * ExchangeAccountsDecrypted reads the table, and ExchangeAccountsDecryptedFull reads
 * ExchangeAccountsDecrypted, so each ALTER VIEW needs the column to exist one layer below before
 * it can name it. Both views list their columns explicitly, so a column added to the table appears
 * in a view only once that view is altered.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Add the cached forwarding indicator column to <c>ExchangeAccounts</c>
/// if it is missing and expose it through the decrypted account views.
/// </summary>
[Migration(4836, "#15010: Add ForwardingEnabled to ExchangeAccounts for cached forwarding indicator")]
public class Migration4836 : Migration
{
    public override void Up()
    {
        // The sys.columns check makes a re-run skip the ALTER rather than fail on a duplicate
        // column. With no default value, existing rows read NULL.
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'ExchangeAccounts') AND name = 'ForwardingEnabled')
BEGIN
    ALTER TABLE [dbo].[ExchangeAccounts] ADD [ForwardingEnabled] bit NULL;
END
GO
");

        // Encrypted text columns pass through dbo.NewFieldDecrypt and are collated
        // Latin1_General_CI_AS, so comparisons on the decrypted values ignore case, and the two
        // email columns are also trimmed. TwoFactorProvider is taken from the linked Users row
        // when PeerId is set and from the account itself otherwise. The LEFT JOIN keeps accounts
        // that have no matching user.
        Execute.Sql(@"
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
      ,[AzureObjectId] = dbo.NewFieldDecrypt([AzureObjectId]) COLLATE Latin1_General_CI_AS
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
      ,[EmailReplySignatureId]
      ,[PeerId]
      ,EA.[MfaPassed]
      ,[RdsToken]
      ,[RdsTokenExpirationDate]
      ,[IsBotDebugEnabled]
      ,[DisabledTicketNumber]
      ,[DisabledReason]
      ,[DisabledByCustomer]
      ,[ForwardingEnabled]
FROM dbo.ExchangeAccounts EA
LEFT JOIN Users U ON U.UserID = EA.PeerId
GO
");

        // The Sfb, RDS and PassReset subqueries use DISTINCT so that each account matches at most
        // one row from each, keeping one output row per account. Each match becomes a bit flag: 1
        // when a row exists, 0 when not. ExchangeMailboxPlans is joined twice, once for the
        // mailbox plan and once for the archiving plan name.
        Execute.Sql(@"
ALTER VIEW [dbo].[ExchangeAccountsDecryptedFull]
AS
SELECT E.AccountID, E.ItemID, E.AccountType, E.AccountName, E.DisplayName, E.PrimaryEmailAddress,
       E.MailEnabledPublicFolder, E.MailboxManagerActions, E.SamAccountName, E.CreatedDate, E.MailboxPlanId,
       E.SubscriberNumber, E.UserPrincipalName, E.ExchangeDisclaimerId, E.ArchivingMailboxPlanID, E.EnableArchiving,
       E.O365WrongAccount, E.AccountStatus, E.LevelID, E.IsVIP, E.IsO365Account, E.IsO365PasswordSynced,
       E.JournalingRuleId, E.OrganizationLocationId, E.MailboxDeleted, E.ExcludedFromIUReport,
       E.AlternateEmailAddress, E.AzureObjectId, E.AccountNameHash, E.PrimaryEmailAddressHash,
       E.UserPrincipalNameHash, E.TwoFactorProvider, E.ExcludeFromMailchimpSync, E.DeviceProfileOverride,
       E.AutoRenewPassword, E.SavePasswordToVault, E.ExcludeFromUsersWithoutManagerReport,
       CAST(CASE WHEN Sfb.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsSkypeForBusinessUser,
       CAST(CASE WHEN RDS.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsRDSUser,
       CAST(CASE WHEN PassReset.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsPendingPassword,
       Loc.LocationName AS OrganizationLocationName,
       P.MailboxPlan, P.AllowLitigationHold,
       AP.MailboxPlan AS ArchivingMailboxPlan,
       E.IsBotAdmin, E.ExcludeFromMFACompliance, E.ExclusionReasonMFACompliance,
       E.ExclusionReasonMFAComplianceUpdatedBy, E.ExclusionReasonMFAComplianceUpdatedOn,
       E.ExcludeFromMFAEnforcement, E.ExcludeFromBlockLegacyAuthentication,
       E.IgnoreOversizedMailboxCondition, E.EmailSignatureId, E.EmailReplySignatureId, E.PeerId, E.MfaPassed,
       E.IsBotDebugEnabled, E.DisabledTicketNumber, E.DisabledReason, E.DisabledByCustomer,
       E.ForwardingEnabled
FROM dbo.ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN (SELECT DISTINCT AccountID FROM dbo.SkypeForBusinessUsers) AS Sfb
    ON Sfb.AccountID = E.AccountID
LEFT OUTER JOIN (SELECT DISTINCT AccountID FROM dbo.RDSCollectionUsers) AS RDS
    ON RDS.AccountID = E.AccountID
LEFT OUTER JOIN (SELECT DISTINCT AccountID FROM dbo.ExchangeAccountPasswordResetState) AS PassReset
    ON PassReset.AccountID = E.AccountID
LEFT OUTER JOIN dbo.OrganizationLocations AS Loc ON Loc.ID = E.OrganizationLocationId
LEFT OUTER JOIN dbo.ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
LEFT OUTER JOIN dbo.ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
GO
");
    }

    /// <summary>
    /// Down makes no change, so rolling back past this version leaves the column and both view
    /// definitions in place.
    /// </summary>
    public override void Down()
    {
    }
}
