/*
 * Recreates the stored procedure that finds an Exchange account by primary email address, and adds
 * the Web.EnableSSLOnSiteCreation quota row if it is missing. Both changes run as one SQL script
 * that GO splits into batches.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3127, "Update for #3243 and #3215")]
    public class Migration3127 : Migration
    {
        public override void Up()
        {
            // The procedure is dropped only if it exists, and GO ends each batch because CREATE
            // PROCEDURE must begin its own batch. Passing @ItemID = 0 matches any item, so a
            // lookup by address alone can return several rows. The quota insert is skipped when
            // the name already exists, so rerunning the script adds no duplicate.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByPrimaryMail')
DROP PROCEDURE GetExchangeAccountByPrimaryMail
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
	E.IsLyncUser,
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
	E.ExclusionReasonMFAComplianceUpdatedOn,
	E.ExcludeFromMFAEnforcement
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.PrimaryEmailAddress = @PrimaryMail

EXEC CloseCYNEDEXKey
RETURN

GO

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'Web.EnableSSLOnSiteCreation')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (102600, 2, 21, N'Web.EnableSSLOnSiteCreation', N'Enable SSL on Site Creation (Lets Encrypt)', 1, 0, NULL, NULL)
END
GO
");
        }
        /// <summary>
        /// Down is empty, so a rollback keeps the new procedure and the quota row.
        /// </summary>
        public override void Down()
        {
        }
    }
}
