/*
 * Folds the task that adds managers to empty distribution lists into the empty distribution lists
 * report task. The report gains ORGANIZATION_ITEM_ID and ASSIGN_MANAGER_AS_MEMBER parameters and
 * loses INCLUDE_ALL_CUSTOMERS. The other task is removed along with its parameter definitions, its
 * schedules and their parameter values. Every step is wrapped in an existence check, so a rerun
 * changes nothing further.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4280, "#9909 Merge EmptyDistributionListsTasks")]
    public class Migration4280 : Migration
    {
        public override void Up()
        {
            // The new parameters default to '0' (Integer, order 2) and 'false' (Boolean, order 3).
            // ScheduleParameters rows are deleted before Schedule rows because they are found
            // through a subquery on Schedule for the removed task. In reverse order that subquery
            // would find nothing, and the values would be left behind. The ScheduleTasks row goes
            // last, after everything keyed by its TaskID.
            Execute.Sql(
@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT' AND ParameterID='ORGANIZATION_ITEM_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT', 'ORGANIZATION_ITEM_ID', 'Integer', '0', 2);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT' AND ParameterID='ASSIGN_MANAGER_AS_MEMBER')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT', 'ASSIGN_MANAGER_AS_MEMBER', 'Boolean', 'false', 3);
END
GO

IF EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT' AND ParameterID='INCLUDE_ALL_CUSTOMERS')
BEGIN
	DELETE dbo.ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT' AND ParameterID = 'INCLUDE_ALL_CUSTOMERS';
END
GO

IF EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS')
BEGIN
	DELETE dbo.ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS';
END
GO

IF EXISTS (select * from dbo.Schedule where TaskID='SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS')
BEGIN
	DELETE ScheduleParameters WHERE ScheduleID in (SELECT ScheduleID from Schedule WHERE TaskID = 'SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS')
	DELETE dbo.Schedule WHERE TaskID='SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS';
END
GO

IF EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS')
BEGIN
	DELETE dbo.ScheduleTasks WHERE TaskID='SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS';
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
