using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Replaces the pending password reset report procedure in full.
    /// </summary>
    [Migration(2114, "Pending Password reset report fix")]
    public class Migration2114 : Migration
    {
        public override void Up()
        {
            // Drop and create are split by GO because CREATE PROCEDURE must start its own batch.
            // Accounts of type 11 are left out of the report. Decrypted columns come from the key
            // opened by OpenCYNEDEXKey.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountsWithPasswordResetStates')
DROP PROCEDURE GetExchangeAccountsWithPasswordResetStates
GO

CREATE PROCEDURE [dbo].[GetExchangeAccountsWithPasswordResetStates] 
AS
EXEC OpenCYNEDEXKey

SELECT
	E.ItemID AS OrganizationItemId,
	SI.ItemName AS OrganizationName,
	E.AccountID,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.UserPrincipalName,
	EAPRS.[Address],
	EAPRS.LastReminderTime,
	EAPRS.NotifyAfter,
	EAPRS.NumberOfReminders,
	EAPRS.ResetReason,
	EAPRS.RestoreType
FROM ExchangeAccountsDecrypted AS E
	JOIN ExchangeAccountPasswordResetState AS EAPRS ON E.AccountID = EAPRS.AccountID
	JOIN ServiceItems AS SI ON E.ItemID = SI.ItemID
WHERE E.AccountType <> 11
RETURN

EXEC CloseCYNEDEXKey
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
