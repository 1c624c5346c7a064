/*
 * Sets the data type of the DAYS_TO_KEEP_UNALLOCATED_IPS parameter of the IP address maintenance
 * task to String. Down cannot reverse it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4849, "#13841 Correct DataTypeID for DAYS_TO_KEEP_UNALLOCATED_IPS")]
    public class Migration4849 : Migration
    {
        public override void Up()
        {
            // The <> 'String' filter means a rerun updates no rows. If the parameter row is
            // absent, nothing changes.
            Execute.Sql(@"
                UPDATE [dbo].[ScheduleTaskParameters]
                SET [DataTypeID] = 'String'
                WHERE [TaskID] = 'SCHEDULE_TASK_MAINTENANCE_IP_ADDRESSES'
                  AND [ParameterID] = 'DAYS_TO_KEEP_UNALLOCATED_IPS'
                  AND [DataTypeID] <> 'String';
            ");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
