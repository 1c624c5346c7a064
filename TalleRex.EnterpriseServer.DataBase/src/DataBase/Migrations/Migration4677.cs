/*
 * Adds three parameter definitions to the IP address report task. Every existing schedule of that
 * task receives IP_BAN_SYNC and SEND_LOCATION_REPORT set to True, while ORGANIZATION_ITEM_ID gets
 * a definition but no schedule values.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4677, "[#13839] Set New parameter for all existed tasks")]
    public class Migration4677 : Migration
    {
        public override void Up()
        {
            // The whole block depends on IP_BAN_SYNC being undefined, so a rerun inserts nothing.
            // The CROSS JOIN adds two rows per schedule: three schedules yield six
            // ScheduleParameters rows.
            Execute.Sql(@"
                IF NOT EXISTS (select * from [ScheduleTaskParameters] where TaskID='SCHEDULE_TASK_LOCATIONS_IP_ADDRESSES_REPORT' and ParameterID = 'IP_BAN_SYNC')
                BEGIN
                    INSERT INTO [ScheduleTaskParameters] (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
                    VALUES 
                        ('SCHEDULE_TASK_LOCATIONS_IP_ADDRESSES_REPORT', 'ORGANIZATION_ITEM_ID',  'Boolean', null, 3),
                        ('SCHEDULE_TASK_LOCATIONS_IP_ADDRESSES_REPORT', 'IP_BAN_SYNC',           'Boolean', null, 4),
                        ('SCHEDULE_TASK_LOCATIONS_IP_ADDRESSES_REPORT', 'SEND_LOCATION_REPORT',  'Boolean', null, 5);
                    INSERT INTO [ScheduleParameters] ([ScheduleID], [ParameterID], [ParameterValue])
                    SELECT s.ScheduleID, p.ParameterID, p.ParameterValue
                    FROM Schedule s
                    CROSS JOIN (VALUES
                        ('IP_BAN_SYNC',          'True'),
                        ('SEND_LOCATION_REPORT', 'True')
                    ) AS p(ParameterID, ParameterValue)
                    WHERE s.TaskID = 'SCHEDULE_TASK_LOCATIONS_IP_ADDRESSES_REPORT'
                END
            ");
        }

        public override void Down()
        {
        }
    }
}
