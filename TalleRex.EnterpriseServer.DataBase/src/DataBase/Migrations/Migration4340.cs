/*
 * Repoints the stored type name of the SCHEDULE_TASK_MOS_O365_USER_SYNC task to the class under
 * the MicrosoftOnline namespace. If no such row exists, the update changes nothing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4340, "#12553, Moving Scheduled task classes")]
    public class Migration4340 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE ScheduleTasks set TaskType = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.MosO365UserSyncTask, TalleRex.EnterpriseServer.Code'
WHERE TaskID='SCHEDULE_TASK_MOS_O365_USER_SYNC'
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
