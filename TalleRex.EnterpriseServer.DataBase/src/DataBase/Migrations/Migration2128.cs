/*
 * Adds a Boolean PASSWORD_NEVER_EXPIRES parameter, default 0, to the organization users report
 * schedule task.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2128, "#1214 Password never expires report")]
    public class Migration2128 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // The guard checks both the task ID and the parameter ID, so a rerun inserts nothing.
            // Migration2130 later deletes this same row.
            Execute.Sql(@"
                IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_ORGANIZATION_USERS_REPORT' AND ParameterID='PASSWORD_NEVER_EXPIRES')
                BEGIN
	                INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	                VALUES ('SCHEDULE_TASK_ORGANIZATION_USERS_REPORT', 'PASSWORD_NEVER_EXPIRES', 'Boolean', 0, 1);
                END
                ");
        }
    }
}
