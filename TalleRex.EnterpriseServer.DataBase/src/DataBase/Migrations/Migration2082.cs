/*
 * Adds an ItemId column to AzureGuestUsersExpiration and registers the
 * SCHEDULE_TASK_REMOVE_EXPIRED_GUEST_USERS task with its EMAIL_ADDRESS_TO_NOTIFY parameter and an
 * ASP.NET view control. Each step is its own batch with its own existence check, so a rerun adds
 * only what is missing.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2082, "Remove expired Azure Guest Users task")]
    public class Migration2082 : Migration
    {
        public override void Up()
        {
            // ItemId is NOT NULL with no default, so SQL Server accepts the ALTER only while the
            // table holds no rows. The parameter check matches TaskID and ParameterID together,
            // unlike the TaskID-only check in migration 2079.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns  
 WHERE TABLE_NAME = 'AzureGuestUsersExpiration' AND COLUMN_NAME='ItemId')
	ALTER TABLE AzureGuestUsersExpiration ADD ItemId int NOT NULL
GO

IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_REMOVE_EXPIRED_GUEST_USERS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_REMOVE_EXPIRED_GUEST_USERS', 
	'TalleRex.EnterpriseServer.AzureRemoveExpiredGuestUsersTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_REMOVE_EXPIRED_GUEST_USERS' and ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_REMOVE_EXPIRED_GUEST_USERS', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', NULL, 1);
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_REMOVE_EXPIRED_GUEST_USERS')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) VALUES ('SCHEDULE_TASK_REMOVE_EXPIRED_GUEST_USERS', 'ASP_NET', 'ASP.NET', 
	'~/DesktopModules/TalleRex/ScheduleTaskControls/AzureRemoveExpiredGuestUsersView.ascx');
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
