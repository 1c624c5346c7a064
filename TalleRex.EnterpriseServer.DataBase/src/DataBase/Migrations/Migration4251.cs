/*
 * Adds an integer ORGANIZATION_ID parameter, default '0', to the
 * SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS task, inserting it only when that task and parameter
 * pair is absent, so a rerun adds no duplicate.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4251, "#11927: Add support of run MFA Maintenance per organization")]
	public class Migration4251 : FluentMigrator.Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS' AND ParameterID = 'ORGANIZATION_ID')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS', 'ORGANIZATION_ID', 'Integer', '0', 1)
END
GO
");
		}

		public override void Down()
        {
            throw new NotSupportedException();
        }
	}
}
