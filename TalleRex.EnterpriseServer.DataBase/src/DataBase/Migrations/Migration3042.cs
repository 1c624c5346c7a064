/*
 * Switches the default of Users.AzureBackupReportNotificationEnabled from 1 to 0 and clears the
 * flag for every user except UserID 1.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3042, "#1903: Azure Backups - fixes2")]
	public class Migration3042 : Migration
	{
		public override void Up()
		{
			// A column holds only one default constraint, so the old one is dropped first.
			Execute.Sql(
@"exec dbo.DropDefaultConstraint @table='Users', @column='AzureBackupReportNotificationEnabled'
GO
alter table Users add constraint df_Users_AzureBackupReportNotificationEnabled default 0 for AzureBackupReportNotificationEnabled
GO
UPDATE USERS SET AzureBackupReportNotificationEnabled = 0 WHERE UserID <> 1;
GO
");
		}
		public override void Down()
		{
		}
	}
}
