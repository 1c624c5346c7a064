/*
 * Recreates GetExchangeAccount with PeerId as its last returned column. The old procedure is
 * dropped first because CREATE PROCEDURE fails when the name already exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4042, "#11029: Add PeerId to [GetExchangeAccount]")]
    public class Migration4042 : Migration
    {
        public override void Up()
        {
            // GO splits the script so CREATE PROCEDURE starts its own batch, as SQL Server
            // requires, and the ANSI_NULLS and QUOTED_IDENTIFIER settings before it are stored
            // with the procedure. OpenCYNEDEXKey runs before the SELECT from
            // ExchangeAccountsDecryptedFull and CloseCYNEDEXKey runs after it. An @ItemID of 0
            // matches any item, so the row is found by @AccountID alone; any other value must also
            // match ItemID.
            Execute.Sql(@"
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
	E.PeerId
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

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
