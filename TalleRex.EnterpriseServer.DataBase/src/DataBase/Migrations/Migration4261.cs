/*
 * Redefines GetExchangeAccountsByUpns. It takes a table of item IDs and UPN strings and returns
 * the matching Exchange accounts, with their text columns decrypted and their mailbox plan name
 * added. All decryption happens between OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4261, "#11994: [RDS > RDS Collections > Users tab] The user names are missing from the grid")]
    public class Migration4261 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeAccountsByUpns]
@upns AS dbo.OrgUpns READONLY
AS
EXEC OpenCYNEDEXKey
DECLARE @decrypted TABLE (AccountID int, ItemId int, SamAccountName nvarchar(512), UserPrincipalName  nvarchar(512));
INSERT INTO @decrypted SELECT AccountID, acc.ItemId, dbo.CYNEDEXDecryptString(SamAccountName), dbo.CYNEDEXDecryptString(UserPrincipalName) 
FROM ExchangeAccounts acc  WITH(NOLOCK) 
JOIN (SELECT DISTINCT ItemId FROM @upns) upns ON acc.ItemID=upns.ItemId;

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	dbo.CYNEDEXDecryptString(E.AccountName) as AccountName,
	dbo.CYNEDEXDecryptString(E.DisplayName) as DisplayName,
	dbo.CYNEDEXDecryptString(E.PrimaryEmailAddress) as PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxPlanId,
	P.MailboxPlan,
	dbo.CYNEDEXDecryptString(E.SubscriberNumber),
	E1.UserPrincipalName,
	E1.SamAccountName,
	E.ItemID
FROM ExchangeAccounts AS E WITH(NOLOCK)
JOIN @decrypted E1 ON E1.AccountID=E.AccountID
JOIN (SELECT ItemId, Upn COLLATE  Latin1_General_CI_AS as Upn FROM @upns) upn ON
	 E1.ItemId = upn.ItemId
	 AND (E1.SamAccountName LIKE '%\'+ upn.Upn 
		 OR E1.SamAccountName LIKE  upn.Upn + '@%'
		 OR E1.UserPrincipalName LIKE '%\'+ upn.Upn 
		 OR E1.UserPrincipalName LIKE  upn.Upn + '@%'
		 OR E1.SamAccountName = upn.Upn
		 OR E1.UserPrincipalName = upn.Upn)
LEFT JOIN ExchangeMailboxPlans AS P WITH(NOLOCK) ON E.MailboxPlanId = P.MailboxPlanId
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
