/*
 * Adds two parameters to SCHEDULE_TASK_REMOVE_ARCHIVES. The first is a Boolean
 * REMOVE_PROCESSING_ARCHIVES, default 'false', at order 8. The second is an Int
 * REMOVE_PROCESSING_ARCHIVES_OLDER_THAN_DAYS, default '30', at order 9.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3325, "#9419: Remove Old Process Archives")]
    public class Migration3325 : Migration
    {
        public override void Up()
        {
            // Only the first parameter is checked for, so both rows are inserted together, or
            // neither is when the first already exists.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_REMOVE_ARCHIVES' AND ParameterID='REMOVE_PROCESSING_ARCHIVES')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 'REMOVE_PROCESSING_ARCHIVES', 'Boolean', 'false', 8);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 'REMOVE_PROCESSING_ARCHIVES_OLDER_THAN_DAYS', 'Int', '30', 9);
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
