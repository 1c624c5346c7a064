/*
 * Adds a TEST_MODE Boolean parameter to the UltiPro sync scheduled task, with default 'true' and
 * order 1. The row is inserted only when absent, so rerunning leaves a single row. Down refuses to
 * run.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3001, "UltiPro sync task")]
    public class Migration3001 : Migration
    {
        public override void Up()
        {
			Execute.Sql(@"
IF EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_ULTIPRO_SYNC' 
	and TaskType='TalleRex.EnterpriseServer.UltiProSyncTask, TalleRex.EnterpriseServer.Code')
BEGIN
	UPDATE dbo.ScheduleTasks set TaskType= 'TalleRex.EnterpriseServer.UltiProSyncTask, TalleRex.EnterpriseServer.Code' 
	WHERE TaskID='SCHEDULE_TASK_ULTIPRO_SYNC';
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_ULTIPRO_SYNC' and ParameterID='TEST_MODE')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ULTIPRO_SYNC', 'TEST_MODE', 'Boolean', 'true', 1);
END
GO
");
        }

        /// <summary>
        /// Rolling back past this version fails with NotSupportedException.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
