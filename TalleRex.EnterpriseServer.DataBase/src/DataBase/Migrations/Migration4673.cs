/*
 * Changes the DataTypeID of the consented-apps report task's ORGANIZATION_ITEM_ID parameter from
 * 'Int' to 'Integer'.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4673, "#13628: Fix ORGANIZATION_ITEM_ID data type from Int to Integer")]
    public class Migration4673 : Migration
    {
        public override void Up()
        {
            // The DataTypeID = 'Int' condition makes a rerun update zero rows.
            Execute.Sql(@"
UPDATE dbo.ScheduleTaskParameters
SET DataTypeID = 'Integer'
WHERE TaskID = 'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT'
  AND ParameterID = 'ORGANIZATION_ITEM_ID'
  AND DataTypeID = 'Int';
GO
");
        }

        public override void Down()
        {
        }
    }
}
