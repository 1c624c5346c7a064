/*
 * Adds the Boolean parameter LICENSE_VERIFICATION, default false, at order 11 of the mailbox
 * accounts maintenance scheduled task. The insert is skipped when the task already has this
 * parameter, so repeated runs leave a single row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4122, "#11144. Integration of License Verification into Mailbox Accounts Maintenance Task")]
    public class Migration4122 : Migration
    {
        public override void Up()
        {
            this.Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE' AND ParameterID='LICENSE_VERIFICATION')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', 'LICENSE_VERIFICATION', 'Boolean', 'false', 11);
END
GO

");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
