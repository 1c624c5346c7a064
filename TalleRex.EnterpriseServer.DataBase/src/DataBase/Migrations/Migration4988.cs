/*
 * Registers a scheduler task in ScheduleTasks and four parameters for it in
 * ScheduleTaskParameters. TaskType stores a type name in the .NET assembly-qualified form of type
 * and assembly. Every insert is guarded by an existence check on its key, so a rerun adds only
 * rows that are missing.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4988, "#13032 Register the one-time bulk enable-archive scheduler task")]
    public class Migration4988 : Migration
    {
        public override void Up()
        {
            // The task row is inserted before its parameter rows, which refer to it by TaskID.
            // Parameters take orders 1 to 4 with text defaults: ITEM_ID and CREATED_BY are Integer
            // with '0', ACCOUNT_IDS is String, and ENABLE_AUTO_EXPANDING_ARCHIVE is Boolean with
            // 'False'.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.EnableMailboxArchiveTask, TalleRex.EnterpriseServer.Code', 0);
END
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE' AND ParameterID = 'ITEM_ID')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE', 'ITEM_ID', 'Integer', '0', 1);
END
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE' AND ParameterID = 'ACCOUNT_IDS')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE', 'ACCOUNT_IDS', 'String', '', 2);
END
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE' AND ParameterID = 'ENABLE_AUTO_EXPANDING_ARCHIVE')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE', 'ENABLE_AUTO_EXPANDING_ARCHIVE', 'Boolean', 'False', 3);
END
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE' AND ParameterID = 'CREATED_BY')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE', 'CREATED_BY', 'Integer', '0', 4);
END
GO
");
        }

        /// <summary>
        /// Down is empty, so rollback leaves the task and its parameter rows in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
