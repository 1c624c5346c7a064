/*
 * Creates AzureApplicationConsentScanState, with one row per organization item and AppId string,
 * and registers the scheduled task SCHEDULE_TASK_AZURE_PENDING_CONSENT_CHECK with its parameters
 * and view control. The state table keys on the raw AppId text rather than a catalog Id and has no
 * foreign key to the catalog, so rows can exist for apps absent from AzureApplicationCatalog.
 * Deleting the organization removes its rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4813, "#14748. [Application Registration Management] Pending Consent Check - state table + scheduled task")]
public class Migration4813 : Migration
{
	public override void Up()
	{
		// The task registration is guarded only by the ScheduleTasks row. If that row exists, none
		// of the parameter or view-configuration rows are inserted; if not, all five inserts run,
		// the task row first. Parameter defaults are stored as strings typed by DataTypeID, for
		// example ORGANIZATION_ITEM_ID as 'Integer' with '0' and DEFAULT_INERVAL_VALUE as
		// 'Integer' with '900'. ParameterOrder 1 to 3 fixes their order.
		Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'AzureApplicationConsentScanState')
BEGIN
	CREATE TABLE [dbo].[AzureApplicationConsentScanState](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[AppId] [nvarchar](64) NOT NULL,
		[DisplayName] [nvarchar](512) NULL,
		[AdminConsented] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationConsentScanState_AdminConsented] DEFAULT (0),
		[FirstSeenUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_AzureApplicationConsentScanState_FirstSeenUtc] DEFAULT (sysutcdatetime()),
		[LastSeenUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_AzureApplicationConsentScanState_LastSeenUtc] DEFAULT (sysutcdatetime()),
	 CONSTRAINT [PK_AzureApplicationConsentScanState] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[AzureApplicationConsentScanState] WITH CHECK ADD CONSTRAINT [FK_AzureApplicationConsentScanState_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE
	ALTER TABLE [dbo].[AzureApplicationConsentScanState] CHECK CONSTRAINT [FK_AzureApplicationConsentScanState_ExchangeOrganizations]

	ALTER TABLE [dbo].[AzureApplicationConsentScanState] ADD CONSTRAINT [UQ_AzureApplicationConsentScanState_Item_App] UNIQUE ([ItemId], [AppId])
END
GO

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_AZURE_PENDING_CONSENT_CHECK')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
	VALUES ('SCHEDULE_TASK_AZURE_PENDING_CONSENT_CHECK', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.AzurePendingConsentCheckTask, TalleRex.EnterpriseServer.Code', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_AZURE_PENDING_CONSENT_CHECK', 'ORGANIZATION_ITEM_ID', 'Integer', '0', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_AZURE_PENDING_CONSENT_CHECK', 'DEFAULT_SCHEDULE_VALUE', 'String', 'Interval', 2);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_AZURE_PENDING_CONSENT_CHECK', 'DEFAULT_INERVAL_VALUE', 'Integer', '900', 3);

	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description)
	VALUES ('SCHEDULE_TASK_AZURE_PENDING_CONSENT_CHECK', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/AzurePendingConsentCheckTask.ascx');
END
GO");
	}

	public override void Down()
	{
	}
}
