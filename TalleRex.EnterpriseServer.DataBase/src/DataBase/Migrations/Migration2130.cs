/*
 * Removes the PASSWORD_NEVER_EXPIRES parameter that Migration2128 added to the organization users
 * report task.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2130, "#1214 revert")]
    public class Migration2130 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // This is a plain DELETE, so it does nothing when the row is absent.
            Execute.Sql(@"
                    delete from ScheduleTaskParameters where TaskID='SCHEDULE_TASK_ORGANIZATION_USERS_REPORT' and ParameterID='PASSWORD_NEVER_EXPIRES'
                ");
        }
    }
}
