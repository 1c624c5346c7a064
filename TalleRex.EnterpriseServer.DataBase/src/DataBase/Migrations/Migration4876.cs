/*
 * Registers two Boolean options on the delete-user scheduled task, RELEASE_THIRD_PARTY_LICENSES
 * and DELETE_THIRD_PARTY_ACCOUNTS, both defaulting to the string 'false' at parameter orders 23
 * and 24. Up adds them and Down removes them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add third-party connector offboarding parameters to SCHEDULE_TASK_DELETE_USER.
    ///
    /// Fresh installs get the parameters from MSSettings.sql; this migration adds them on
    /// existing installs, idempotent like the RESTORED_ACCOUNT_LINK migration (Migration4875).
    /// </summary>
    [Migration(4876, "#15405: Add third-party connector offboarding parameters to SCHEDULE_TASK_DELETE_USER")]
    public class Migration4876 : Migration
    {
        public override void Up()
        {
            // Each INSERT has its own NOT EXISTS guard on TaskID plus ParameterID. If one
            // parameter is already present, the other is still added, and a re-run inserts
            // nothing.
            Execute.Sql(
@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_DELETE_USER' AND ParameterID = 'RELEASE_THIRD_PARTY_LICENSES')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_DELETE_USER', 'RELEASE_THIRD_PARTY_LICENSES', 'Boolean', 'false', 23);
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_DELETE_USER' AND ParameterID = 'DELETE_THIRD_PARTY_ACCOUNTS')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_DELETE_USER', 'DELETE_THIRD_PARTY_ACCOUNTS', 'Boolean', 'false', 24);
GO");
        }

        public override void Down()
        {
            // Deletes both rows by TaskID and ParameterID in one statement, whether or not Up
            // created them.
            Execute.Sql(
@"
DELETE FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_DELETE_USER' AND ParameterID IN ('RELEASE_THIRD_PARTY_LICENSES', 'DELETE_THIRD_PARTY_ACCOUNTS')
GO");
        }
    }
}
