/*
 * Adds disposition fields to assets and a RequireDocumentationUpload flag to asset types and
 * categories. It also registers the SCHEDULE_TASK_ASSSET_DISPOSITION_UPDATE_REPORT task with two
 * parameters.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4408, "#10609. Add Asset disposition field. Add SCHEDULE_TASK_ASSSET_DISPOSITION_UPDATE_REPORT")]
    public class Migration4408 : Migration
    {
        public override void Up()
        {
            // The ALTER TABLE statements run without existence checks, so they require that none
            // of these columns exist yet. The new flags are BIT NOT NULL DEFAULT 0, so existing
            // types and categories get 0, and the disposition columns start as NULL.
            // EMAIL_ADDRESS_TO_NOTIFY (String) and ORGANIZATION_ID (Integer, NULL default) take
            // orders 1 and 2 and are inserted only with a new task.
            Execute.Sql(@"ALTER TABLE AssetManagerAssets ADD DispositionStatus int, DispositionNotes varchar(255), DispositionSubStatus int
                      ALTER TABLE AssetManagerAssetTypes ADD RequireDocumentationUpload bit NOT NULL DEFAULT 0
                      ALTER TABLE AssetManagerCategories ADD RequireDocumentationUpload bit NOT NULL DEFAULT 0
                      IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_ASSSET_DISPOSITION_UPDATE_REPORT')
                    BEGIN
	                    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	                    VALUES ('SCHEDULE_TASK_ASSSET_DISPOSITION_UPDATE_REPORT', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.AssetDispositionUpdateReportTask, TalleRex.EnterpriseServer.Code', 1);
	                    
	                    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	                    VALUES ('SCHEDULE_TASK_ASSSET_DISPOSITION_UPDATE_REPORT', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1);

	                    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	                    VALUES ('SCHEDULE_TASK_ASSSET_DISPOSITION_UPDATE_REPORT', 'ORGANIZATION_ID', 'Integer', null, 2);
                    END
                    GO");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
