/*
 * Repeats the guarded parameter inserts for SCHEDULE_TASK_INTUNE_APPS_SYNC from version 4517. It
 * also removes the WindowsAgentUserlessLongExpKey rows from ExchangeOrganizationSettings.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4520, "#13221: Intune Agent Deployment Enhancements – Key Lifecycle, Version Tracking & Reporting - 1")]
    public class Migration4520 : Migration
    {
        public override void Up()
        {
            // Where 4517 already added the parameters, the NOT EXISTS checks turn both inserts
            // into no-ops. The DELETE has no guard; when no rows match it removes nothing and does
            // not fail, so the script can run again.
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_INTUNE_APPS_SYNC' AND ParameterID = 'ORG_ITEM_ID')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_INTUNE_APPS_SYNC', 'ORG_ITEM_ID', 'Integer', '0', 0);
GO
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_INTUNE_APPS_SYNC' AND ParameterID = 'AUTOPILOT_ACTION')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_INTUNE_APPS_SYNC', 'AUTOPILOT_ACTION', 'Integer', '0', 1);
GO

DELETE FROM ExchangeOrganizationSettings WHERE SettingsName='WindowsAgentUserlessLongExpKey';
");
        }

        public override void Down()
        {
        }
    }
}
