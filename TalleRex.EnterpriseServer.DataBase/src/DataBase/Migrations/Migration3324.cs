/*
 * Adds the Boolean parameter IMPORT_ARCHIVER_FROM_STORE, default 'false', to
 * SCHEDULE_TASK_REMOVE_ARCHIVES at ParameterOrder 7, right after the blob parameter that
 * Migration3319 placed at 6. The NOT EXISTS check keeps a rerun from inserting it twice.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3324, "#9419: Import archives from Space Storage")]
    public class Migration3324 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_REMOVE_ARCHIVES' AND ParameterID='IMPORT_ARCHIVER_FROM_STORE')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 'IMPORT_ARCHIVER_FROM_STORE', 'Boolean', 'false', 7);
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
