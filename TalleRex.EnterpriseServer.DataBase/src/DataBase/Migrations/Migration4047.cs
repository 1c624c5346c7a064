/*
 * Registers the URL rewrite scheduled task and its RULES_JSON string parameter, whose default '[]'
 * is an empty JSON array.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4047, "#10999. Add Schedule for UrlRewrite")]
    public class Migration4047 : Migration
    {
        public override void Up()
        {
            // The second check looks for any parameter of this task, not RULES_JSON in particular,
            // so if one already exists no parameter is inserted. Both inserts give no column list
            // and so depend on each table's column order.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_COMMON_URLREWRITE_FOR_ALL_WEBSITES')
BEGIN
    INSERT INTO ScheduleTasks 
    VALUES ('SCHEDULE_TASK_COMMON_URLREWRITE_FOR_ALL_WEBSITES', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.CommonUrlRewriteForAllWebsitesTask, TalleRex.EnterpriseServer.Code', 0)
END

IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_COMMON_URLREWRITE_FOR_ALL_WEBSITES')
BEGIN
    INSERT INTO ScheduleTaskParameters
    VALUES ('SCHEDULE_TASK_COMMON_URLREWRITE_FOR_ALL_WEBSITES', 'RULES_JSON', 'String', '[]', 1)
END
        ");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
