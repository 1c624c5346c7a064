/*
 * Collapses double spaces in ExchangeAccounts display names: plaintext is read from
 * ExchangeAccountsDecrypted and re-encrypted with NewFieldEncrypt between OpenCYNEDEXKey and
 * CloseCYNEDEXKey. REPLACE makes one pass, so three spaces become two.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3223, "Fix double spaces in display name")]
	public class Migration3223 : Migration
	{

		public override void Up()
		{
			Execute.Sql(@"
EXEC OpenCYNEDEXKey

update e set e.DisplayName = dbo.NewFieldEncrypt(REPLACE(d.DisplayName, '  ', ' '))
from ExchangeAccounts e
	join ExchangeAccountsDecrypted d on d.AccountID = e.AccountID
where
	d.DisplayName like '%  %'

EXEC CloseCYNEDEXKey");
		}

		public override void Down()
		{
		}
	}
}
