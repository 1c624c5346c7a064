/*
 * Creates the GlobalExchangeOnlineTransportRuleTemplates table and registers a scheduled task type
 * that takes one Integer ORG_ITEM_ID parameter. The table is built with the FluentMigrator builder
 * and the task rows with raw SQL. Each step is skipped when its object already exists, and Down
 * cannot revert any of it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4852, "#13654 Add Global Exchange Online Transport Rule Templates")]
    public class Migration4852 : Migration
    {
        public override void Up()
        {
            // Exists() is checked while Up runs, before the queued create executes, so an existing
            // table is kept as it is, whatever its columns. AsString(int.MaxValue) makes Comments
            // and RuleJson NVARCHAR(MAX).
            if (!Schema.Table("GlobalExchangeOnlineTransportRuleTemplates").Exists())
            {
                Create.Table("GlobalExchangeOnlineTransportRuleTemplates")
                    .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("Name").AsString(512).NotNullable()
                    .WithColumn("Comments").AsString(int.MaxValue).Nullable()
                    .WithColumn("Priority").AsInt32().NotNullable()
                    .WithColumn("Enabled").AsBoolean().NotNullable()
                    .WithColumn("UseAsDefaultForCustomers").AsBoolean().NotNullable().WithDefaultValue(false)
                    .WithColumn("RuleJson").AsString(int.MaxValue).NotNullable();
            }

            // These inserts name their columns, so any ScheduleTasks column left out gets its
            // default or NULL.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID='SCHEDULE_TASK_CREATE_DEFAULT_EXCHANGE_ONLINE_TRANSPORT_RULES')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_CREATE_DEFAULT_EXCHANGE_ONLINE_TRANSPORT_RULES', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.CreateDefaultExchangeOnlineTransportRulesTask, TalleRex.EnterpriseServer.Code', 0);
END

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_CREATE_DEFAULT_EXCHANGE_ONLINE_TRANSPORT_RULES' AND ParameterID='ORG_ITEM_ID')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_CREATE_DEFAULT_EXCHANGE_ONLINE_TRANSPORT_RULES', 'ORG_ITEM_ID', 'Integer', NULL, 1);
END
GO");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
