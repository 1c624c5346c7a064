using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Creates the cloud agreement acceptances table and registers the send task, its parameter and its
/// view.
/// </summary>
[Migration(37, "CloudAgreementAcceptances")]
public class Migration0037 : Migration
{
    public override void Up()
    {
        // Id is an nvarchar(256) primary key, and OrganizationId is indexed for lookups by
        // organization. Ip allows 45 characters, which fits IPv4 and IPv6 text. Every block checks
        // for existing rows first, so the script can be rerun. The task is registered with RoleID
        // 1, and WEB_PORTAL_URL has no default.
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'CloudAgreementAcceptances')
BEGIN
	CREATE TABLE [dbo].[CloudAgreementAcceptances](
		[Id] nvarchar(256) NOT NULL PRIMARY KEY,
		[OrganizationId] int NOT NULL,
		[Accepted] bit NOT NULL DEFAULT 0,
		[FirstName] nvarchar(50) NULL,
		[LastName] nvarchar(50) NULL,
		[Email] nvarchar(256) NULL,
		[Phone] nvarchar(20) NULL,
		[Ip] nvarchar(45) NULL,
		[AntiForgeryKey] nvarchar(256) NULL,
		[AgreementUrl] nvarchar(256) NULL
	)

	CREATE INDEX [IX_CloudAgreementAcceptances_OrganizationId] ON [dbo].[CloudAgreementAcceptances]
	(
		[OrganizationId] ASC
	)
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT', 
	'TalleRex.EnterpriseServer.SendCloudAgreementsTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT', 'WEB_PORTAL_URL', 'String', NULL, 1);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) VALUES ('SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT', 'ASP_NET', 'ASP.NET', 
	'~/DesktopModules/TalleRex/ScheduleTaskControls/MSCloudAgreementView.ascx');
END
GO
                ");
    }

    /// <summary>
    /// Empty, so the table and task rows stay after a rollback.
    /// </summary>
    public override void Down()
    {
    }
}
