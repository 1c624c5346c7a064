/*
 * Adds a third parameter, EMAIL_ADDRESS_TO_NOTIFY, to the archive removal task.
 */
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [FluentMigrator.Migration(2090, "SCHEDULE_TASK_REMOVE_ARCHIVES")]
    public class Migration2090 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // It is a String with a NULL default at order 3, after the two Boolean parameters; the
            // check matches both task and parameter ID, so reruns insert nothing.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_REMOVE_ARCHIVES' and ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', NULL, 3);
END
GO"
                );
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
