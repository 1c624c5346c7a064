/*
 * Adds a nullable bit column HadPendingPasswordReset to ExchangeDeletedAccounts, and Down removes
 * it again.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4952, "#15225: Capture pending password reset when a user is deleted (Restore User epic #15211)")]
	public class Migration4952 : Migration
	{
		public override void Up()
		{
			// The information_schema check turns a repeated Up into a no-op. Existing rows get
			// NULL, not false.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ExchangeDeletedAccounts' AND COLUMN_NAME = 'HadPendingPasswordReset')
BEGIN
    ALTER TABLE [dbo].[ExchangeDeletedAccounts] ADD [HadPendingPasswordReset] BIT NULL
END
");
		}

		public override void Down()
		{
			// Down uses the same kind of check, so it still succeeds when the column is already
			// gone.
			Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ExchangeDeletedAccounts' AND COLUMN_NAME = 'HadPendingPasswordReset')
BEGIN
    ALTER TABLE [dbo].[ExchangeDeletedAccounts] DROP COLUMN [HadPendingPasswordReset]
END
");
		}
	}
}
