/*
 * Redefines GetDeviceUsers to return a device's user rows joined to decrypted Exchange accounts,
 * read between OpenCYNEDEXKey and CloseCYNEDEXKey. A null or 0 @ItemId turns off the item filter,
 * and ALTER needs the procedure to exist.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3356, "#10488: Enhancing Device User Management on the Blazor Device Page")]
	public class Migration3356 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"ALTER PROCEDURE [dbo].[GetDeviceUsers]
(
	@DeviceId INT,
	@ItemId INT
)
AS
BEGIN
EXEC OpenCYNEDEXKey
SELECT DU.*, E.ItemID, E.AccountType, AccountDisplayName = E.DisplayName, E.UserPrincipalName
FROM DeviceUsers DU
	JOIN ExchangeAccountsDecrypted E on E.AccountID = DU.AccountID
WHERE DeviceId = @DeviceId AND (isnull(@ItemId, 0) = 0 OR E.ItemId = @ItemId)
EXEC CloseCYNEDEXKey
END");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
