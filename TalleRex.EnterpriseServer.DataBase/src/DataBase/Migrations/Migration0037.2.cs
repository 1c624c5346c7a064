/*
 * Creates the CloudAgreementAcceptances table and registers the
 * SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT task, with its WEB_PORTAL_URL parameter and its ASP.NET
 * view control. Each of the four steps has its own IF NOT EXISTS guard, so a partial or repeated
 * run only adds what is missing.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(37, "CloudAgreementAcceptances")]
    public class Migration0037 : Migration
    {
        public override void Up()
        {
            // Id is an nvarchar primary key with no identity, so the inserting code must supply a
            // unique value. Accepted defaults to 0, and OrganizationId is indexed for lookups per
            // organization. The task row goes in before its parameter and view rows. The parameter
            // guard checks TaskID alone, so if the task already has any parameter, WEB_PORTAL_URL
            // is not added.
            this.Execute.Sql(
                @"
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
		[Ip] nvarchar(15) NULL,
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

        public override void Down()
        {
            // Neither the table nor the task rows are removed on rollback.
            throw new NotSupportedException();
        }
    }
}
