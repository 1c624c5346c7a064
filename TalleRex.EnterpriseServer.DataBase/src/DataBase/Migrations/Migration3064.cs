/*
 * Reinstalls GetExchangeAccountsWithPasswordResetStates, which lists Exchange accounts with their
 * organization name and password reset state, skipping accounts whose AccountType is 11.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using System;
    using FluentMigrator;
    using TalleRex.EnterpriseServer.Code;

    [Migration(3064, "#2780. Password Pending Changes Report - Extend by new  columns")]
    public class Migration3064 : Migration
    {
        public override void Up()
        {
            // The inner joins leave out accounts with no reset state row or no service item.
            // OpenCYNEDEXKey and CloseCYNEDEXKey bracket the read from ExchangeAccountsDecrypted.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountsWithPasswordResetStates')
DROP PROCEDURE [dbo].[GetExchangeAccountsWithPasswordResetStates]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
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
	E.IsO365Account,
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

EXEC CloseCYNEDEXKey
RETURN
GO")
;
        }

        /// <summary>
        /// Rolling back past version 3064 is unsupported, because Down always throws.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
