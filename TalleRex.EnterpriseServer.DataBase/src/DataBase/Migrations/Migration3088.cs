/*
 * Recreates GetExchangeAccountIdByEmailAddress, which finds the account ID for an exact email
 * address and returns it through an output parameter.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3088, "#3041: Show where mailbox is used")]
    public class Migration3088 : Migration
    {
        public override void Up()
        {
			// When no row matches, the SELECT assigns nothing, so @AccountID keeps whatever value
			// the caller passed in.
			Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountIdByEmailAddress')
DROP PROCEDURE [dbo].[GetExchangeAccountIdByEmailAddress]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountIdByEmailAddress]
(
	@EmailAddress nvarchar(300),
	@AccountID int OUTPUT
)
AS
SELECT
	@AccountID = EA.AccountID
FROM ExchangeAccountEmailAddresses AS EA
WHERE EA.EmailAddress = @EmailAddress
RETURN
");
        }

		public override void Down()
		{
		}
	}
}
