/*
 * Creates two log-alert tables, each only if no table of that name exists. AlertsSavedSearches
 * holds query text under a 36-character id. AlertsLogAlertActionTemplates rows point to an alert
 * template and to one saved search.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using FluentMigrator.SqlAnywhere;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(12, "Azure Alerts. Log Alerts tables")]
    public class Migration0012 : Migration
    {
        public override void Up()
        {
            // AlertsSavedSearches is created first because the second table's foreign key
            // references it. Its unique index on QueryHash permits one saved search per hash. The
            // foreign key to AlertsTemplates needs that table to exist already, or the first ALTER
            // fails. Each constraint is added WITH CHECK, which validates existing rows, and is
            // then enabled with CHECK CONSTRAINT. Because of the name checks, a rerun skips each
            // table that already exists.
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
            throw new System.NotSupportedException();
        }
    }
}
