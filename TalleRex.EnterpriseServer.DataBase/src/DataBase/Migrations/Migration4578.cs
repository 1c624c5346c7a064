/*
 * Replaces the GetExchangeAccountByAzureObjectId stored procedure, which returns account fields
 * from ExchangeAccountsDecrypted joined twice to ExchangeMailboxPlans to get the mailbox plan name
 * and the archiving plan name.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Fixes GetExchangeAccountByAzureObjectId to compare decrypted AzureObjectId value.
    /// Now uses EXEC OpenCYNEDEXKey + dbo.NewFieldDecrypt in the WHERE clause.
    /// </summary>
    [Migration(4578, "Fix GetExchangeAccountByAzureObjectId to compare decrypted AzureObjectId")]
    public class Migration4578 : Migration
    {
        public override void Up()
        {
            // The GO after the DROP is needed because CREATE PROCEDURE must start its own batch.
            // Both joins are LEFT joins, so an account with no plan is still returned, with a null
            // plan name. The SELECT runs between the OpenCYNEDEXKey and CloseCYNEDEXKey calls.
            // Because the column is wrapped in NewFieldDecrypt, the filter is evaluated row by row
            // rather than through an index seek.
            Execute.Sql(
@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByAzureObjectId')
    DROP PROCEDURE [dbo].[GetExchangeAccountByAzureObjectId]
GO

CREATE PROCEDURE [dbo].[GetExchangeAccountByAzureObjectId]
(
	@AzureObjectId nvarchar(max)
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
	E.IsO365Account,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving,
	E.AzureObjectId
FROM
	ExchangeAccountsDecrypted AS E
	LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
	LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	dbo.NewFieldDecrypt(E.AzureObjectId) = @AzureObjectId

EXEC CloseCYNEDEXKey

RETURN
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
