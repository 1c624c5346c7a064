using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add RESTORED_ACCOUNT_LINK to SCHEDULE_TASK_RESTORE_USER.
    ///
    /// The peer restores a user atomically on their system and ships the new account
    /// history-link back via the archive callback. The enterprise-system copy of the Restore
    /// User job waits for the callback and applies that link to the user's EC.Accounts row
    /// before the mailbox operations run. New parameter carries the serialized RestoredAccountLink
    /// property bag (SAM->UPN, old ObjectSid->GUID, mailbox plan) from the peer task to the
    /// enterprise-side restore legs.
    ///
    /// Fresh installs get the parameter from MSSettings.sql; this migration adds it on
    /// existing installs, idempotent like the earlier default change.
    /// </summary>
    [Migration(4875, "#15229: Add RESTORED_ACCOUNT_LINK parameter to SCHEDULE_TASK_RESTORE_USER (Restore User epic #15211, D2)")]
    public class Migration4875 : Migration
    {
        /// <summary>
        /// Runs only on existing installs; the NOT EXISTS guard keeps a second run from inserting a
        /// duplicate parameter row.
        /// </summary>
        public override void Up()
        {
            // A NULL default means the job starts with no link until the callback supplies one.
            // ParameterOrder 6 sets where the parameter sits among the task's other parameters.
            Execute.Sql(
@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER' AND ParameterID = 'RESTORED_ACCOUNT_LINK')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_RESTORE_USER', 'RESTORED_ACCOUNT_LINK', 'String', NULL, 6);
GO");
        }

        /// <summary>
        /// Removes only this one parameter row and leaves the task's other parameters alone.
        /// </summary>
        public override void Down()
        {
            Execute.Sql(
@"
DELETE FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER' AND ParameterID = 'RESTORED_ACCOUNT_LINK'
GO");
        }
    }
}
