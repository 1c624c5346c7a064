/*
 * Recreates UpdateExchangeAccountPrimaryEmailAddress so it stores an account's primary address
 * encrypted, next to a hash of that address.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2129, "update primary email address fix")]
    public class Migration2129 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // LOWER is applied before both NewFieldEncrypt and CYNEDEXHash, so two addresses that
            // differ only in case get the same hash and the same plaintext is encrypted. The
            // update sits between OpenCYNEDEXKey and CloseCYNEDEXKey.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExchangeAccountPrimaryEmailAddress')
DROP PROCEDURE UpdateExchangeAccountPrimaryEmailAddress
GO

CREATE PROCEDURE [dbo].UpdateExchangeAccountPrimaryEmailAddress
(
	@AccountID int,
	@PrimaryEmailAddress nvarchar(300)
)
AS

EXEC OpenCYNEDEXKey

UPDATE ExchangeAccounts SET
	PrimaryEmailAddress = dbo.NewFieldEncrypt(LOWER(@PrimaryEmailAddress)),
	PrimaryEmailAddressHash = dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress))
WHERE
	AccountID = @AccountID

EXEC CloseCYNEDEXKey
RETURN
GO
                ");
        }
    }
}
