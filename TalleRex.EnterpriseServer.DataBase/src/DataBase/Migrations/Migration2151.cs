/*
 * Alters GetExchangeAccountByAccountNameWoId, which finds Exchange accounts through
 * ExchangeAccountsDecrypted by comparing AccountNameHash with CYNEDEXHash of the lower-cased name,
 * so the lookup ignores case. Both mailbox plan names come from left joins.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(2151, "Cluster Service Distribution fix")]
	public class Migration2151 : Migration
	{
		public override void Up()
		{
			// ALTER needs the procedure to exist; the key opens before the SELECT.
			Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeAccountByAccountNameWoId] 
(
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
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID, 
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving,
	E.IsO365Account,
	E.LevelID
FROM
	ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId	
LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	E.AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName))

EXEC CloseCYNEDEXKey
RETURN
GO
");
		}

		public override void Down()
		{
		}
	}
}
