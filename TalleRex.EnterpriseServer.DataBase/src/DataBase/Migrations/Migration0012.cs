/*
 * Creates two alert tables in dbo: AlertsSavedSearches stores queries, and
 * AlertsLogAlertActionTemplates links an alert template to a saved search with its interval,
 * threshold, severity and metric trigger settings. The script runs as raw SQL with a separate
 * existence check for each table, so re-running it on a database that already has them does
 * nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(12, "Azure Alerts. Log Alerts tables")]
public class Migration0012 : Migration
{
    public override void Up()
    {
        // AlertsSavedSearches is created first because a foreign key in the second table
        // references it, and AlertsTemplates must already exist. The unique index on QueryHash
        // rejects a second row with the same hash. Each foreign key is added WITH CHECK and then
        // enabled, so rows already in the table are validated as well.
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AlertsSavedSearches')
BEGIN
	CREATE TABLE [dbo].[AlertsSavedSearches](
		[Id] nvarchar(36) NOT NULL PRIMARY KEY,
		[QueryHash] nvarchar(256) NOT NULL,
		[Query] ntext NOT NULL
	)

	CREATE UNIQUE NONCLUSTERED INDEX [IX_AlertsSavedSearches_QueryHash] ON [dbo].[AlertsSavedSearches]
	(
		[QueryHash] ASC
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AlertsLogAlertActionTemplates')
BEGIN
	CREATE TABLE [dbo].[AlertsLogAlertActionTemplates](
		[Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[AlertTemplate_Id] int NOT NULL,
		[SavedSearchEntity_Id] nvarchar(36) NOT NULL,
		[Interval] int NOT NULL,
		[QueryTimeSpan] int NOT NULL,
		[ThresholdOperator] nvarchar(30) NOT NULL,
		[ThresholdValue] int NOT NULL,
		[Severity] nvarchar(30) NOT NULL,
		[CustomEmailSubject] nvarchar(256) NOt NULL,
		[MetricsTriggerCondition] nvarchar(30) NULL,
		[MetricsTriggerOperator] nvarchar(30) NULL,
		[MetricsTriggerValue] int NULL
	)

	ALTER TABLE [dbo].[AlertsLogAlertActionTemplates] WITH CHECK ADD CONSTRAINT [FK_AlertsLogAlertActionTemplates_AlertsTemplates] FOREIGN KEY([AlertTemplate_Id])
	REFERENCES [dbo].[AlertsTemplates] ([Id])
	ALTER TABLE [dbo].[AlertsLogAlertActionTemplates] CHECK CONSTRAINT [FK_AlertsLogAlertActionTemplates_AlertsTemplates]

	ALTER TABLE [dbo].[AlertsLogAlertActionTemplates] WITH CHECK ADD CONSTRAINT [FK_AlertsLogAlertActionTemplates_AlertsSavedSearches] FOREIGN KEY([SavedSearchEntity_Id])
	REFERENCES [dbo].[AlertsSavedSearches] ([Id])
	ALTER TABLE [dbo].[AlertsLogAlertActionTemplates] CHECK CONSTRAINT [FK_AlertsLogAlertActionTemplates_AlertsSavedSearches]
END
GO
");
    }

    public override void Down()
    {
    }
}
