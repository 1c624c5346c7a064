/*
 * Adds a Boolean UNMANAGED_DEVICES parameter, defaulting to 'false', at position 28 in the
 * parameter list of the SCHEDULE_TASK_DEVICES_REPORT task.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4402, "#12522, [Scheduled Tasks >  \"Device Report\" Scheduled Task] Add \"Unmanaged Devices\" tab into report")]
    public class Migration4402 : Migration
    {
        public override void Up()
        {
            // The guard matches both TaskID and ParameterID, so a rerun inserts no duplicate and
            // leaves the task's other parameters untouched.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_DEVICES_REPORT' AND ParameterID='UNMANAGED_DEVICES')
                BEGIN
	                INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	                VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'UNMANAGED_DEVICES', 'Boolean', 'false', 28);
                END                               
            GO");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
