/*
 * Adds a Boolean FIX_AUDIT_PERMISSIONS parameter at order 6 to the cloud files checkup report
 * task, with the string 'false' as its default. The NOT EXISTS check means a repeated Up inserts
 * nothing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4048, "#11125. Scheduled tasks: Enhancing the Cloud Files Checkup Report for Audit Permissions")]
    public class Migration4048 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"	IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT' and ParameterID = 'FIX_AUDIT_PERMISSIONS')
	BEGIN
		INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
		VALUES ('SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT', 'FIX_AUDIT_PERMISSIONS', 'Boolean', 'false', 6);
	END");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
