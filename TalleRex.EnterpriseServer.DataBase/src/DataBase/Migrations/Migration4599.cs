/*
 * Removes one scheduled task and everything tied to it: its schedules and their parameters, its
 * view configuration, its task parameters, a letter's user settings, and two quotas along with
 * their hosting plan and package assignments.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4599, "#13603: Remove Azure Budget Suspension Functionality (Scheduled Task + Quotas)")]

    public class Migration4599 : Migration
    {
        public override void Up()
        {
            // Child rows are deleted first because their subqueries look up schedule and quota IDs
            // from rows removed afterwards. Reversing the order would leave those child rows
            // behind. A DELETE that matches nothing changes nothing, so re-running is harmless.
            Execute.Sql(@"
delete ScheduleParameters where ScheduleID in (select ScheduleId from Schedule  where TaskID='SCHEDULE_TASK_AZURE_CHECK_REACHED_SUSPENSION_PERCENTAGE')
delete Schedule  where TaskID='SCHEDULE_TASK_AZURE_CHECK_REACHED_SUSPENSION_PERCENTAGE'

delete ScheduleTaskViewConfiguration where TaskID = 'SCHEDULE_TASK_AZURE_CHECK_REACHED_SUSPENSION_PERCENTAGE'
delete ScheduleTaskParameters where TaskID = 'SCHEDULE_TASK_AZURE_CHECK_REACHED_SUSPENSION_PERCENTAGE'
delete ScheduleTasks where TaskID = 'SCHEDULE_TASK_AZURE_CHECK_REACHED_SUSPENSION_PERCENTAGE'

delete UserSettings where SettingsName='AzureBudgetSuspendLetter'

delete HostingPlanQuotas where QuotaID in (select QuotaID from Quotas where GroupID=50 and QuotaName in ('Mos.AzureBudgetSuspensionPercentage', 'Mos.AutomaticallySuspendAzureSubscription'))
delete PackageQuotas where QuotaID in (select QuotaID from Quotas where GroupID=50 and QuotaName in ('Mos.AzureBudgetSuspensionPercentage', 'Mos.AutomaticallySuspendAzureSubscription'))
delete Quotas where GroupID=50 and QuotaName in ('Mos.AzureBudgetSuspensionPercentage', 'Mos.AutomaticallySuspendAzureSubscription')
");
        }
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
