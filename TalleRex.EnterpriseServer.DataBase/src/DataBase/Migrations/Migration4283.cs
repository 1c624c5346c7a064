/*
 * Adds an optional SavedSearchEntityId link from both the metric-alert and the activity-log-alert
 * templates to AlertsSavedSearches, one column and one foreign key per table.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4283, "#10009 Blazor - Azure - Rule Templates, add \"Search Query\" KQL field")]
    public class Migration4283 : Migration
    {
        public override void Up()
        {
            // Each column is added in its own batch ahead of the GO, because a batch that names a
            // column which does not exist yet fails to compile. The new column is nullable and
            // starts as NULL in every row, so the WITH CHECK validation of the foreign key passes
            // on existing templates.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AlertsMetricAlertTemplates' AND COLUMN_NAME='SavedSearchEntityId')
BEGIN
	ALTER TABLE AlertsMetricAlertTemplates ADD SavedSearchEntityId nvarchar(36)
END
GO

ALTER TABLE [dbo].[AlertsMetricAlertTemplates] WITH CHECK ADD CONSTRAINT [FK_AlertsMetricAlertTemplates_AlertsSavedSearches] FOREIGN KEY([SavedSearchEntityId])
REFERENCES [dbo].[AlertsSavedSearches] ([Id])
ALTER TABLE [dbo].[AlertsMetricAlertTemplates] CHECK CONSTRAINT [FK_AlertsMetricAlertTemplates_AlertsSavedSearches]
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AlertsActivityLogAlertTemplates' AND COLUMN_NAME='SavedSearchEntityId')
BEGIN
	ALTER TABLE AlertsActivityLogAlertTemplates ADD SavedSearchEntityId nvarchar(36)
END
GO

ALTER TABLE [dbo].[AlertsActivityLogAlertTemplates] WITH CHECK ADD CONSTRAINT [FK_AlertsActivityLogAlertTemplates_AlertsSavedSearches] FOREIGN KEY([SavedSearchEntityId])
REFERENCES [dbo].[AlertsSavedSearches] ([Id])
ALTER TABLE [dbo].[AlertsActivityLogAlertTemplates] CHECK CONSTRAINT [FK_AlertsActivityLogAlertTemplates_AlertsSavedSearches]
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
