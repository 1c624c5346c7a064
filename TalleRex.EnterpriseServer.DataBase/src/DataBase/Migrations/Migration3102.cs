/*
 * Changes GetExchangeAccountsByUpns to accept names for several organizations at once, as (ItemId,
 * Upn) pairs in a new dbo.OrgUpns table type. The StringList type that the previous version took
 * is then dropped.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3102L, "#3128: RDS Users - optimization - fix1")]
    public class Migration3102 : Migration
    {
        public override void Up()
        {
            // OrgUpns is created only if TYPE_ID finds no such type. Each Upn is matched only
            // against accounts whose ItemId equals its own. The matching rules and the
            // case-insensitive collation are otherwise unchanged. The procedure is recreated
            // before StringList is dropped, because SQL Server refuses to drop a type that a
            // procedure parameter still uses. The drop is guarded by TYPE_ID, so a rerun skips it.
            this.Execute.Sql(@"
IF (TYPE_ID('OrgUpns') IS NULL)
BEGIN
	CREATE TYPE dbo.OrgUpns	AS TABLE
	(
		ItemId int,
		Upn NVARCHAR(max)
	);
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountsByUpns')
DROP PROCEDURE GetExchangeAccountsByUpns
GO

CREATE PROCEDURE [dbo].[GetExchangeAccountsByUpns]
@upns AS dbo.OrgUpns READONLY
AS
EXEC OpenCYNEDEXKey
DECLARE @decrypted TABLE (AccountID int, SamAccountName nvarchar(512), UserPrincipalName  nvarchar(512));
INSERT INTO @decrypted SELECT AccountID, SamAccountName, UserPrincipalName FROM ExchangeAccountsDecrypted acc JOIN @upns upns ON acc.ItemID=upns.ItemId;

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
