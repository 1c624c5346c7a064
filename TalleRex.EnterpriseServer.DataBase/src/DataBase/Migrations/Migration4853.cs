using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Looks accounts up through the stored hash column instead of comparing decrypted values.
    /// </summary>
    [Migration(4853, "#14985 Search GetExchangeAccountByAzureObjectId by AzureObjectIdHash instead of full decrypt scan")]
    public class Migration4853 : Migration
    {
        public override void Up()
        {
            // The procedure is dropped and created again, so running this a second time is
            // harmless. The id is lowercased before hashing, so the match is case-insensitive only
            // if AzureObjectIdHash was stored with the same LOWER and CYNEDEXHash applied. A NULL id
            // gives a NULL hash and matches no rows. The key is opened before the select from the
            // decrypted view and closed after it.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByAzureObjectId')
DROP PROCEDURE [dbo].[GetExchangeAccountByAzureObjectId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountByAzureObjectId]
(
	@AzureObjectId nvarchar(max)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @AzureObjectIdHash varbinary(64)
SET @AzureObjectIdHash = dbo.CYNEDEXHash(LOWER(@AzureObjectId))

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
	INNER JOIN dbo.ExchangeAccounts AS EA ON EA.AccountID = E.AccountID
	LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
	LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	EA.AzureObjectIdHash = @AzureObjectIdHash

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        public override void Down()
        {
            // The previous procedure body is not kept, so it cannot be restored.
            throw new NotSupportedException();
        }
    }
}
