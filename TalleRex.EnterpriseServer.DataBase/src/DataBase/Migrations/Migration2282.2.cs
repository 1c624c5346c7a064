/*
 * Adds the ORGANIZATION_ITEM_ID (Int, default 0) and SEND_GLOBAL_REPORT (Boolean, default true)
 * parameters to the cloud files checkup report task.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2282, "Cloud Files Checkup Org param")]
    public class Migration2282 : Migration
    {
        public override void Up()
        {
            // Each insert has its own IF NOT EXISTS guard, so an existing parameter row keeps its
            // current default and order.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT' AND ParameterID='ORGANIZATION_ITEM_ID')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT', 'ORGANIZATION_ITEM_ID', 'Int', '0', 2);
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT' AND ParameterID='SEND_GLOBAL_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT', 'SEND_GLOBAL_REPORT', 'Boolean', 'true', 3);
END
GO
");
        }

        /// <summary>
        /// Rolling back always throws.
        /// </summary>
        public override void Down()
        {
			throw new NotSupportedException();
        }
	}
}
