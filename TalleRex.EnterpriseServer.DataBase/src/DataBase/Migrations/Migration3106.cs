/*
 * Recreates GetExchangeAccountsByUpns with the same OrgUpns parameter, output columns and matching
 * rules as before. Only the step that gathers decrypted names changes, and the guarded StringList
 * drop is repeated.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3106L, "#3128: RDS Users - optimization - fix2")]
    public class Migration3106 : Migration
    {
        public override void Up()
        {
            // The @decrypted fill joins to DISTINCT ItemId values. An organization passed with
            // three names therefore has its accounts copied once rather than three times. The
            // later join still pairs each account with every name that matches it. The StringList
            // drop is guarded by TYPE_ID, so it does nothing once the type is gone.
            this.Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountsByUpns')
DROP PROCEDURE GetExchangeAccountsByUpns
GO

CREATE PROCEDURE [dbo].[GetExchangeAccountsByUpns]
@upns AS dbo.OrgUpns READONLY
AS
EXEC OpenCYNEDEXKey
DECLARE @decrypted TABLE (AccountID int, SamAccountName nvarchar(512), UserPrincipalName  nvarchar(512));
INSERT INTO @decrypted SELECT AccountID, SamAccountName, UserPrincipalName FROM ExchangeAccountsDecrypted acc JOIN (SELECT DISTINCT ItemId FROM @upns) upns ON acc.ItemID=upns.ItemId;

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
JOIN (SELECT ItemId, Upn COLLATE  Latin1_General_CI_AS as Upn FROM @upns) upn ON
	 E.ItemId = upn.ItemId
	 AND (E1.SamAccountName LIKE '%\'+ upn.Upn 
		 OR E1.SamAccountName LIKE  upn.Upn + '@%'
		 OR E1.UserPrincipalName LIKE '%\'+ upn.Upn 
		 OR E1.UserPrincipalName LIKE  upn.Upn + '@%'
		 OR E1.SamAccountName = upn.Upn
		 OR E1.UserPrincipalName = upn.Upn)
LEFT JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
ORDER BY DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO

IF (TYPE_ID('StringList') IS NOT  NULL)
BEGIN
	DROP TYPE dbo.StringList;
END
GO
");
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
