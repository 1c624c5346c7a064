#if NETCOREAPP
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // Detect Unsigned Drivers
    [Migration(2085, "#1012 Detect Unsigned Drivers")]
    public class Migration2085: Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT', 
	'TalleRex.EnterpriseServer.DevicesUnsignedDriversTask, TalleRex.EnterpriseServer.Code', 
	3);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT', 'EMAIL', 'String', null, 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT', 'ORGANIZATION_ID', 'String', null, 2);	
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) 
	VALUES ('SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/DevicesUnsignedDriversReport.ascx');
END
GO

IF NOT EXISTS (select * from dbo.UserSettings where UserID=1 AND SettingsName='DevicesUnsignedDriversLetter')
BEGIN
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) 
  VALUES (1, 'DevicesUnsignedDriversLetter', 'CC', '');
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) 
  VALUES (1, 'DevicesUnsignedDriversLetter', 'From', 'support@provider.example');
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) 
  VALUES (1, 'DevicesUnsignedDriversLetter', 'HtmlBody', '<h3><strong>Devices Unsigned Drivers Report attached to message</strong></h3>');
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) 
  VALUES (1, 'DevicesUnsignedDriversLetter', 'Priority', 'Normal');
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) 
  VALUES (1, 'DevicesUnsignedDriversLetter', 'Subject', 'Devices Unsigned Drivers Report #Period#');
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) 
  VALUES (1, 'DevicesUnsignedDriversLetter', 'TextBody', 'Devices Unsigned Drivers Report attached to message.');
END
GO

");
        }

        public override void Down()
        {
        }
    }
}
#endif
