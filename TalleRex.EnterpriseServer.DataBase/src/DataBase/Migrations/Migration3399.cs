using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// ExchangeAccountsDecrypted and ExchangeAccountsDecryptedFull return the account's peer (PeerId, which 3394
    /// adds to ExchangeAccounts) and MfaPassed, which GetExchangeAccountById (4033) and GetExchangeAccount (4042)
    /// read from them before 4061 and 4067 define the views again: the views as 3347 leaves them, with the two
    /// columns. A view that already returns PeerId is left as it is.
    /// </summary>
    [Migration(3399, "Exchange account views: the account's peer and MFA state")]
    public class Migration3399 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF COL_LENGTH('dbo.ExchangeAccountsDecrypted', 'PeerId') IS NULL
EXEC(N'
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
FROM dbo.ExchangeAccounts
')
GO

IF COL_LENGTH('dbo.ExchangeAccountsDecryptedFull', 'PeerId') IS NULL
EXEC(N'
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
                         E.EmailSignatureId, E.PeerId, E.MfaPassed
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
')
GO
");
        }

        public override void Down()
        {
        }
    }
}
