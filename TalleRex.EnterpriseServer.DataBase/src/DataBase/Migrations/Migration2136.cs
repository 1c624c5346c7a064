/*
 * Registers five new parameters for the devices report scheduled task by inserting rows into
 * ScheduleTaskParameters when the migration runs upward.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2136, "#1217 Devices Report - 5 new filters + columns")]
    public class Migration2136 : Migration
    {
        /// <summary>
        /// Down is empty, so rolling back this migration leaves the inserted parameter rows in
        /// place.
        /// </summary>
        public override void Down()
        {
        }

        public override void Up()
        {
            // Only the NOT_JOINED_TO_AAD row is checked; if it exists, none of the five inserts
            // run, so a rerun adds no duplicates. ParameterOrder continues from 15 to 19, and
            // OS_VERSION_LESS_THAN is a String with an empty default while the other four are
            // Booleans defaulting to false.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' AND ParameterID='NOT_JOINED_TO_AAD')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'NOT_JOINED_TO_AAD', 'Boolean', 'false', 15);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'JOINED_TO_AAD_BUT_USER_NOT_SIGNED_TO_AAD', 'Boolean', 'false', 16);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'OS_VERSION_LESS_THAN', 'String', '', 17);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'NOT_JOINED_TO_INTUNE', 'Boolean', 'false', 18);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'NOT_COMPLIANT_IN_INTUNE', 'Boolean', 'false', 19);	
END
");
        }
    }
}
