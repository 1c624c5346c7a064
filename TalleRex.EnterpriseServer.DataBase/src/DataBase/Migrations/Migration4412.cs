/*
 * Points one scheduled task row at a different type, given as an assembly-qualified name in the
 * form type name, comma, assembly name.
 */
using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4412, "#12724, Fix issue when import user from AAD")]
    public class Migration4412: Migration
    {
        public override void Up()
        {
            // Only the row with this TaskID changes; if no such row exists, nothing changes.
            Execute.Sql(@"
UPDATE ScheduleTasks set TaskType = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks.AzureADUsersImportTask, TalleRex.EnterpriseServer.Code'
WHERE TaskID='SCHEDULE_TASK_IMPORT_AZURE_AD_USERS'
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
