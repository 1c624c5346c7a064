/*
 * Adds three notification parameters to the SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE task: a
 * NOTIFY_EMAIL string defaulting to empty, plus two Boolean flags defaulting to true, at orders 1
 * to 3.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3245, "#5359: Add new parameters to Tenants Apps credentials regenerate task")]
    public class Migration3245 : Migration
    {
        public override void Up()
        {
            // Only NOTIFY_EMAIL is checked. When it exists, none of the three rows is inserted;
            // when it is missing, all three are inserted, whether or not the flag rows already
            // exist.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE' AND ParameterID='NOTIFY_EMAIL')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE', 'NOTIFY_EMAIL', 'String', '', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE', 'NOTIFY_ON_SUCCESS', 'Boolean', 'true', 2);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE', 'NOTIFY_ON_FAIL', 'Boolean', 'true', 3);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
