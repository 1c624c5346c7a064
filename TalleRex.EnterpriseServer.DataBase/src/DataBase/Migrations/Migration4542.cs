/*
 * Registers the DELETE_BOUND_PEER_USER parameter for the SCHEDULE_TASK_DELETE_USER scheduled task
 * as a Boolean defaulting to false at position 22, and skips the insert when that task and
 * parameter pair already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4542, "[#12434] Add missing parameter for SCHEDULE_TASK_DELETE_USER task.")]
public class Migration4542 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DELETE_USER' AND ParameterID='DELETE_BOUND_PEER_USER')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_DELETE_USER', 'DELETE_BOUND_PEER_USER', 'Boolean', 'false', 22);
            END
            GO
        ");
    }

    public override void Down()
    {
    }
}
