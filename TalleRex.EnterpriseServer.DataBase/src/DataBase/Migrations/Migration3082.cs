/*
 * Recreates GetSimpleExchangeAccount to look up Exchange accounts by a hash of the lowercased user
 * principal name. The hash is matched against either the stored UPN hash or the primary email
 * hash, and the procedure returns a fixed set of account fields. The CYNEDEX key is opened before
 * the lookup and closed after it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3082, "Optimize GetFullExchangeAccount sql")]
    public class Migration3082 : Migration
    {
        /// <summary>
        /// Any statement added before EXEC CloseCYNEDEXKey must not return early, or the key stays
        /// open.
        /// </summary>
        public override void Up()
        {
            // Lowercasing before CYNEDEXHash gives inputs that differ only in case the same hash.
            // Each flag excludes contacts (type 2) or deleted users (type 11) only when it is set
            // to 1.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetSimpleExchangeAccount')
DROP PROCEDURE GetSimpleExchangeAccount
GO

CREATE PROCEDURE [dbo].GetSimpleExchangeAccount 
(
	@UserPrincipalName nvarchar(300),
	@SkipContact bit,
	@SkipDeletedUser bit
)
AS
EXEC OpenCYNEDEXKey

DECLARE @upnHash varbinary(64)
SET @upnHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

SELECT
AccountID,
ItemID,
AccountType,
AccountName,
DisplayName,
TwoFactorProvider,
DeviceProfileOverride,
ScreenConnectAllowed,
IsO365Account,
IsO365PasswordSynced,
O365WrongAccount
FROM
ExchangeAccountsDecrypted
WHERE
(@SkipContact = 0 or AccountType <> 2) AND -- 2 = Contact
(@SkipDeletedUser = 0 or AccountType <> 11) AND -- 11 = Deleted User
(UserPrincipalNameHash = @upnHash OR PrimaryEmailAddressHash = @upnHash)


EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
