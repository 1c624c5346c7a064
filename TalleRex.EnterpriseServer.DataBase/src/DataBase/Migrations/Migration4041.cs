/*
 * Deletes rows in dependency order, so rows that reference a parent are removed before the parent
 * row itself. Every delete is by key, so running it again removes nothing and raises no error.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Removes the Belnetia provider, its quotas, its group and its report task.
    /// </summary>
    [Migration(4041, "#11111: Remove Belnetia")]
    public class Migration4041 : Migration
    {
        public override void Up()
        {
            // Service properties are deleted before services, and services before provider 2100.
            // Plan and package quotas for the six listed IDs go before the Quotas rows of group
            // 110, and the virtual-group, package and plan resources go before the ResourceGroups
            // row. For the report task, view configuration and schedule parameters go first, then
            // schedules, then task parameters, and the ScheduleTasks row last.
            Execute.Sql(@"
DELETE FROM UserSettings WHERE SettingsName = 'BelnetiaPolicy';
DELETE FROM UserSettings WHERE SettingsName = 'BelnetiaNotContactedDaysPolicy';
DELETE FROM ServiceProperties WHERE ServiceID IN (SELECT ServiceID FROM Services WHERE ProviderID = 2100);
DELETE FROM Services WHERE ProviderID = 2100;
DELETE FROM Providers WHERE ProviderID = 2100;
DELETE FROM HostingPlanQuotas WHERE QuotaID = 102222;
DELETE FROM HostingPlanQuotas WHERE QuotaID = 102223;
DELETE FROM HostingPlanQuotas WHERE QuotaID = 102224;
DELETE FROM HostingPlanQuotas WHERE QuotaID = 102225;
DELETE FROM HostingPlanQuotas WHERE QuotaID = 102226;
DELETE FROM HostingPlanQuotas WHERE QuotaID = 102227;
DELETE FROM PackageQuotas WHERE QuotaID = 102222;
DELETE FROM PackageQuotas WHERE QuotaID = 102223;
DELETE FROM PackageQuotas WHERE QuotaID = 102224;
DELETE FROM PackageQuotas WHERE QuotaID = 102225;
DELETE FROM PackageQuotas WHERE QuotaID = 102226;
DELETE FROM PackageQuotas WHERE QuotaID = 102227;
DELETE FROM Quotas WHERE GroupID = 110;
DELETE FROM VirtualGroups WHERE GroupID = 110;
DELETE FROM PackageResources WHERE GroupID = 110;
DELETE FROM HostingPlanResources WHERE GroupID = 110;
DELETE FROM ResourceGroups WHERE GroupID = 110;

DELETE FROM ScheduleTaskViewConfiguration WHERE TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT';
DELETE FROM ScheduleParameters WHERE ScheduleID IN (
    SELECT s.ScheduleID
    FROM Schedule s
    WHERE s.TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT'
);
DELETE FROM Schedule WHERE TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT';
DELETE FROM ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT';
DELETE FROM ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT';
            ");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
