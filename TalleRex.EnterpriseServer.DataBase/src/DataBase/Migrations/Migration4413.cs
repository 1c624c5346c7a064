/*
 * Registers an extra integer parameter for one scheduled task, with default value '0' and
 * parameter order 3.
 */
using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4413, "#12966, Create additional Azure consumption invoice lines that were not billed before.")]
    public class Migration4413: Migration
    {
        public override void Up()
        {
            // The existence check makes reruns add no duplicate parameter row for this task.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CREATE_AZURE_INVOICES' and ParameterID='ORGANIZATION_ITEM_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CREATE_AZURE_INVOICES', 'ORGANIZATION_ITEM_ID', 'Integer', '0', 3);
END
GO
");
        }

        public override void Down()
        {
            // Rolling back fails, so the parameter row remains.
            throw new NotSupportedException();
        }
    }
}
