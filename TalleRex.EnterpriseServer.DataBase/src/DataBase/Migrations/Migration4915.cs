/*
 * Registers the eDiscovery search-results cleanup as a scheduled task: a ScheduleTasks row naming
 * the task class, two default-parameter rows, and a daily Schedule entry. Down removes all three
 * in the reverse order of insertion.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4915, "#14204: Register daily cleanup task for expired eDiscovery search results")]
    public class Migration4915 : Migration
    {
        public override void Up()
        {
            // The parameter rows are inserted only together with the task row, so a task row that
            // already exists without parameters does not get them here. NextRun takes today's date
            // from GETDATE, adds one day, then adds four hours. Run at 15:30 on any day, the first
            // run is 04:00 the next day on the server's local clock. The interval 86400 matches
            // the number of seconds in one day.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_EDISCOVERY_SEARCH_RESULTS_CLEANUP')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_EDISCOVERY_SEARCH_RESULTS_CLEANUP',
        'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks.EDiscoverySearchResultsCleanupTask, TalleRex.EnterpriseServer.Code',
        1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_EDISCOVERY_SEARCH_RESULTS_CLEANUP', 'DEFAULT_SCHEDULE_VALUE', 'String', 'Daily', 1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_EDISCOVERY_SEARCH_RESULTS_CLEANUP', 'DEFAULT_INERVAL_VALUE', 'Integer', '86400', 2);
END
GO

-- Daily at 04:00 local (offset from OsServicingStatusRefreshTask's 03:00 to avoid contention); first run tomorrow.
IF NOT EXISTS (SELECT * FROM dbo.Schedule WHERE TaskID = 'SCHEDULE_TASK_EDISCOVERY_SEARCH_RESULTS_CLEANUP')
BEGIN
    INSERT INTO dbo.Schedule (
        TaskID, PackageID, ScheduleName, ScheduleTypeID,
        Interval, StartTime, LastRun, NextRun, Enabled, PriorityID,
        HistoriesNumber, MaxExecutionTime, MonthDay
    ) VALUES (
        'SCHEDULE_TASK_EDISCOVERY_SEARCH_RESULTS_CLEANUP',
        1,
        'PST eDiscovery: Cleanup Expired Search Results',
        'Daily',
        86400,
        '04:00:00',
        NULL,
        DATEADD(HOUR, 4, CAST(DATEADD(DAY, 1, CAST(GETDATE() AS date)) AS datetime)),
        1,
        'Normal',
        10,
        600,
        0
    );
END
GO
");
        }

        public override void Down()
        {
            // Schedule and parameter rows are deleted before the ScheduleTasks row, so the rows
            // that name the task are cleared before the task itself.
            Execute.Sql(@"
DELETE FROM dbo.Schedule WHERE TaskID = 'SCHEDULE_TASK_EDISCOVERY_SEARCH_RESULTS_CLEANUP';
DELETE FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_EDISCOVERY_SEARCH_RESULTS_CLEANUP';
DELETE FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_EDISCOVERY_SEARCH_RESULTS_CLEANUP';
GO
");
        }
    }
}
