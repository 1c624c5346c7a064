/*
 * Registers parameter SYNC_CONTACTS_MARK_NOT_MATCHED_AS_INACTIVE for task
 * SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC as a Boolean that defaults to 'false'.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3349, "#10561: Enhance Contact Sync Report and Automatic Inactivation of Orphan Contacts")]
    public class Migration3349 : Migration
    {
        public override void Up()
        {
            // The NOT EXISTS check on TaskID and ParameterID keeps a rerun from adding a second
            // row, and an existing row keeps its current values.
            Execute.Sql(
                @"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'SYNC_CONTACTS_MARK_NOT_MATCHED_AS_INACTIVE')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'SYNC_CONTACTS_MARK_NOT_MATCHED_AS_INACTIVE', 'Boolean', 'false', 9)
END
GO
"
            );
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
