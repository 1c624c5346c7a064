/*
 * Creates GetExchangeAccountByPrimaryMail, which looks up Exchange account rows by primary email
 * address, optionally limited to one ItemID, reading decrypted columns from
 * ExchangeAccountsDecryptedFull after calling OpenCYNEDEXKey.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2232, "Create procedure for get exchange account by ItemId and user email")]
	public class Migration2232 : Migration
	{
		public override void Up()
		{
			// An @ItemID of 0 turns off the item filter, so the match is by address alone: @ItemID
			// 5 returns only rows of item 5 with that address, while 0 may return several rows
			// from different items. The address is compared by plain equality under the column's
			// collation.
			base.Execute.Sql(@"
			/****** Object:  StoredProcedure [dbo].[GetExchangeAccountByPrimaryMail]    Script Date: 4/1/2020 5:44:29 AM ******/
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
				E.ScreenConnectAllowed
			FROM
				ExchangeAccountsDecryptedFull AS E
			WHERE
				(E.ItemID = @ItemID OR @ItemID=0) AND
				E.PrimaryEmailAddress = @PrimaryMail
			RETURN

			EXEC CloseCYNEDEXKey

            ");
		}

		public override void Down()
		{
			throw new NotImplementedException();
		}
	}
}
