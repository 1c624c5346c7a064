/*
 * Adds a TERMS_AND_BILLINGS String parameter, empty by default and fifth in order, to the O365
 * subscriptions expiration report task, after the four parameters from Migration4313. The
 * existence check stops a second run from inserting a duplicate row.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4319, "#12514: Term and Billing parameter")]
    public class Migration4319 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_O365SUBSCRIPTIONS_EXPIRATION_REPORT' and ParameterID='TERMS_AND_BILLINGS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_O365SUBSCRIPTIONS_EXPIRATION_REPORT', 'TERMS_AND_BILLINGS', 'String', '', 5);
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
