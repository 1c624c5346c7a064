/*
 * Registers a Boolean parameter IMPORT_ARCHIVER_FROM_BLOB, defaulting to 'false' at ParameterOrder
 * 6, for the SCHEDULE_TASK_REMOVE_ARCHIVES task. The row is inserted only when that task and
 * parameter pair is not yet present.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3319, "#9419. Add possibility for processing User archives in Azure Blob")]
    public class Migration3319 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@" 
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_REMOVE_ARCHIVES' AND ParameterID='IMPORT_ARCHIVER_FROM_BLOB')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 'IMPORT_ARCHIVER_FROM_BLOB', 'Boolean', 'false', 6);
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
