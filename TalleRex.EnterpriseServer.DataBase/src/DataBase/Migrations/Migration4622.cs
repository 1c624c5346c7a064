/*
 * Overwrites the Subject of every WeeklyOvertimeApprovalRequest row in UserSettings with fixed
 * text, for every UserID and whatever value it held before.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4622, "[#13184] Fix WeeklyOvertimeApprovalRequest Subject template - remove invalid RequestUser.Username variable")]
	public class Migration4622 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
UPDATE [dbo].[UserSettings] 
SET [PropertyValue] = N'Weekly Overtime Approval Required'
WHERE [SettingsName] = N'WeeklyOvertimeApprovalRequest' AND [PropertyName] = N'Subject'
");
		}

		public override void Down()
		{
		}
	}
}
