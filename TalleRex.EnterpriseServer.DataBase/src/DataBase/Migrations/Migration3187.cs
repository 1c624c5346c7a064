/*
 * Registers the SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS schedule task with role 1, together with
 * its three notification parameters and its ASP.NET view control. All of it is skipped when a task
 * with that TaskID already exists.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3187, "#4245: Import New Commerce offers task")]
    public class Migration3187 : Migration
    {
        public override void Up()
        {
            // The IF NOT EXISTS guard covers every INSERT, so the parameters and view
            // configuration are added only together with a new task row. ParameterOrder 1 to 3
            // orders NOTIFY_EMAIL, whose default is empty, then NOTIFY_ON_SUCCESS and
            // NOTIFY_ON_FAIL, both defaulting to 'false'.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS', 'TalleRex.EnterpriseServer.ImportNewCommerceOffersTask, TalleRex.CoreEnterpriseServer.Code', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS', 'NOTIFY_EMAIL', 'String', '', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS', 'NOTIFY_ON_SUCCESS', 'Boolean', 'false', 2);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS', 'NOTIFY_ON_FAIL', 'Boolean', 'false', 3);

	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) 
	VALUES ('SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/ImportNewCommerceOffers.ascx');
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
