/*
 * Adds a nullable DATETIME column, LastPasswordChangeNotificationDate, to ExchangeAccounts.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4779, "Add ExchangeAccounts.LastPasswordChangeNotificationDate to dedup password-change notifications across processes")]
	public class Migration4779 : Migration
	{
		public override void Up()
		{
			// The ALTER is skipped when sys.columns already lists the column, and existing
			// accounts start at NULL, so no default is needed.
			Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM sys.columns WHERE [object_id] = OBJECT_ID(N'[dbo].[ExchangeAccounts]') AND [name] = N'LastPasswordChangeNotificationDate')
    ALTER TABLE [dbo].[ExchangeAccounts] ADD [LastPasswordChangeNotificationDate] DATETIME NULL
");
		}

		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
