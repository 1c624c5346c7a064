/*
 * Adds a nullable integer LunchDurationInMinutes column to SchedulingGroups when absent.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4799, "Add SchedulingGroups.LunchDurationInMinutes for per-group lunch duration")]
    public class Migration4799 : Migration
    {
        public override void Up()
        {
            // The sys.columns check makes reruns a no-op, and existing groups get NULL because the
            // column has no default.
            Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM sys.columns WHERE [object_id] = OBJECT_ID(N'[dbo].[SchedulingGroups]') AND [name] = N'LunchDurationInMinutes')
    ALTER TABLE [dbo].[SchedulingGroups] ADD [LunchDurationInMinutes] INT NULL
");
        }

        public override void Down()
        {
        }
    }
}
