/*
 * Replaces GetAllExchangeAccounts with GetExchangeAccountsByUpns. The new procedure returns the
 * Exchange accounts of one organization item whose SamAccountName or UserPrincipalName matches any
 * value in a dbo.StringList parameter.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3100L, "#3128: RDS Users - optimization")]
    public class Migration3100 : Migration
    {
        public override void Up()
        {
            this.Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAllExchangeAccounts')
DROP PROCEDURE GetAllExchangeAccounts
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountsByUpns')
DROP PROCEDURE GetExchangeAccountsByUpns
GO

CREATE PROCEDURE [dbo].[GetExchangeAccountsByUpns]
@itemId as int,
@upns AS dbo.StringList READONLY
AS
EXEC OpenCYNEDEXKey
DECLARE @decrypted TABLE (AccountID int, SamAccountName nvarchar(512), UserPrincipalName  nvarchar(512));
INSERT INTO @decrypted SELECT AccountID, SamAccountName, UserPrincipalName FROM ExchangeAccountsDecrypted WHERE ItemID=@itemId;

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxPlanId,
	P.MailboxPlan,
	E.SubscriberNumber,
	E1.UserPrincipalName,
	E1.SamAccountName,
	E.ItemID
FROM ExchangeAccountsDecrypted AS E
JOIN @decrypted E1 ON E1.AccountID=E.AccountID
JOIN (SELECT Val COLLATE  Latin1_General_CI_AS as Val FROM @upns) upn ON
	 E1.SamAccountName LIKE '%\'+ upn.Val 
	 OR E1.SamAccountName LIKE  upn.Val + '@%'
	 OR E1.UserPrincipalName LIKE '%\'+ upn.Val 
	 OR E1.UserPrincipalName LIKE  upn.Val + '@%'
	 OR E1.SamAccountName = upn.Val
	 OR E1.UserPrincipalName = upn.Val
LEFT JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
WHERE E.ItemID=@itemId
ORDER BY DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO");
        }

        /// <summary>
        /// No rollback: Down throws NotSupportedException.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
