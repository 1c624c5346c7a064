/*
 * Recreates GetExchangeAccountById, which returns the listed columns of the account whose
 * AccountID equals @Id, read from ExchangeAccountsDecrypted. The read sits between calls to
 * OpenCYNEDEXKey and CloseCYNEDEXKey, so the key is opened before the view is queried and closed
 * after the result set is produced.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Version 4033 places this after 4032 in FluentMigrator's ordering, and the description is
	/// recorded with the version.
	/// </summary>
	[Migration(4033, "#10827 Debug Mode only for Admins")]
	public class Migration4033 : Migration
	{
		public override void Up()
		{
			// Drop-then-create lets the script run whether or not the procedure exists, and the GO
			// keeps CREATE PROCEDURE first in its batch. An unknown @Id yields an empty result set
			// rather than an error.
			Execute.Sql(@"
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
	FROM
		ExchangeAccountsDecrypted AS E
	WHERE	
		E.AccountID = @Id;
	exec dbo.CloseCYNEDEXKey;
END
GO
");
		}

		/// <summary>
		/// Down is empty, so a rollback keeps this procedure definition.
		/// </summary>
		public override void Down()
		{
		}
	}
}
