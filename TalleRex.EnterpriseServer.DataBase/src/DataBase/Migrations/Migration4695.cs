/*
 * Registers two parameters for the IP address maintenance scheduled task in
 * ScheduleTaskParameters; rolling back does nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4695, "[#13841] Add new parameters for MAINTENANCE_IP_ADDRESSES tasks")]
public class Migration4695 : Migration
{
    public override void Up()
    {
        // The guard looks only for CLEANUP_UNALLOCATED_IPS. Both rows are inserted together when
        // it is missing, and neither is inserted when it exists. ParameterOrder 1 and 2 fix their
        // order.
        Execute.Sql(@"
                IF NOT EXISTS (select * from [ScheduleTaskParameters] where TaskID='SCHEDULE_TASK_MAINTENANCE_IP_ADDRESSES' and ParameterID = 'CLEANUP_UNALLOCATED_IPS')
                BEGIN
                    INSERT INTO [ScheduleTaskParameters] (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
                    VALUES 
                        ('SCHEDULE_TASK_MAINTENANCE_IP_ADDRESSES', 'CLEANUP_UNALLOCATED_IPS',       'Boolean', null, 1),
                        ('SCHEDULE_TASK_MAINTENANCE_IP_ADDRESSES', 'DAYS_TO_KEEP_UNALLOCATED_IPS',  'Boolean', null, 2);
                END
            ");
    }

    public override void Down()
    {
    }
}
