/*
 * Registers the integer parameter PURVIEW_INFO_PROTECTION_ACTION, with default '0' and order 1,
 * for the SCHEDULE_TASK_INTUNE_APPS_SYNC scheduled task, unless that task and parameter pair
 * already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4533, "Add RootDefinitionId to IntuneSettingsCatalog for hierarchical settings")]
    public class Migration4533 : Migration
    {
        public override void Up()
        {
			// Without BEGIN and END, the IF still guards the single INSERT that follows it.
			Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_INTUNE_APPS_SYNC' AND ParameterID = 'PURVIEW_INFO_PROTECTION_ACTION')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_INTUNE_APPS_SYNC', 'PURVIEW_INFO_PROTECTION_ACTION', 'Integer', '0', 1);
GO
");
        }

        public override void Down()
        {
        }
    }

    
}
