/*
 * Renames BetaPages to VisibleBetaPages, and back again on Down. Each direction first checks that
 * the source table exists, so a repeated run does nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3359, "Rename name of the beta pages table to visible beta pages")]
	public class Migration3359 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
IF ((SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'BetaPages') > 0)
BEGIN
	exec sp_rename 'BetaPages', 'VisibleBetaPages'
END");
		}

		public override void Down()
		{
			Execute.Sql(@"
IF ((SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'VisibleBetaPages') > 0)
BEGIN
	exec sp_rename 'VisibleBetaPages', 'BetaPages'
END");
		}
	}
}
