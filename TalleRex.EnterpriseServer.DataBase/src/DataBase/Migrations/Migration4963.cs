/*
 * Deletes every database row for the Exchange Online user mailboxes sync task, from its schedules'
 * parameters up to the task registration itself, and cannot be rolled back.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Removes the Exchange Online user mailboxes sync task together with
/// its schedules and parameters.
/// </summary>
[Migration(4963, "#16208: Remove the Exchange Online user mailboxes sync task")]
public class Migration4963 : Migration
{
    public override void Up()
    {
        // The ScheduleParameters delete finds its schedule IDs through Schedule, so it must run
        // before the task's Schedule rows are removed, or those parameters would no longer be
        // matched.
        Execute.Sql(@"
DELETE FROM ScheduleParameters WHERE ScheduleID IN
    (SELECT ScheduleID FROM Schedule WHERE TaskID = N'SCHEDULE_TASK_EXCHANGEONLINE_USERMAILBOXES_SYNC')
DELETE FROM Schedule WHERE TaskID = N'SCHEDULE_TASK_EXCHANGEONLINE_USERMAILBOXES_SYNC'
DELETE FROM ScheduleTaskParameters WHERE TaskID = N'SCHEDULE_TASK_EXCHANGEONLINE_USERMAILBOXES_SYNC'
DELETE FROM ScheduleTaskViewConfiguration WHERE TaskID = N'SCHEDULE_TASK_EXCHANGEONLINE_USERMAILBOXES_SYNC'
DELETE FROM ScheduleTasks WHERE TaskID = N'SCHEDULE_TASK_EXCHANGEONLINE_USERMAILBOXES_SYNC'
");
    }

    public override void Down()
    {
        // Rolling back below this version throws, so the deleted rows are never restored.
        throw new NotSupportedException();
    }
}
