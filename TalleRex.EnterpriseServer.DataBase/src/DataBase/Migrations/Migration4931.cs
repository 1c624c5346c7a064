/*
 * Extends log alert action templates with evaluation-period, aggregation and metric-column fields
 * and widens the threshold to a decimal, in three SQL calls. Each column is added only if
 * information_schema does not list it yet, so repeated runs skip finished steps. Rollback changes
 * nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>scheduledQueryRules parity — evaluation period window + count-of-evaluation-periods aggregation per template.</summary>
    [Migration(4931, "#15116 Add scheduledQueryRules fields to AlertsLogAlertActionTemplates")]
    public class Migration4931 : Migration
    {
        public override void Up()
        {
            // NOT NULL columns added with a default are filled with that default in existing rows,
            // so every template starts with 1 evaluation period and 1 failing period required.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns
               WHERE TABLE_NAME = 'AlertsLogAlertActionTemplates' AND COLUMN_NAME = 'NumberOfEvaluationPeriods')
BEGIN
    ALTER TABLE [dbo].[AlertsLogAlertActionTemplates]
        ADD [NumberOfEvaluationPeriods] INT NOT NULL
            CONSTRAINT [DF_AlertsLogAlertActionTemplates_NumberOfEvaluationPeriods] DEFAULT(1)
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns
               WHERE TABLE_NAME = 'AlertsLogAlertActionTemplates' AND COLUMN_NAME = 'MinFailingPeriodsToAlert')
BEGIN
    ALTER TABLE [dbo].[AlertsLogAlertActionTemplates]
        ADD [MinFailingPeriodsToAlert] INT NOT NULL
            CONSTRAINT [DF_AlertsLogAlertActionTemplates_MinFailingPeriodsToAlert] DEFAULT(1)
END
GO
");
            // Existing templates get Count as their aggregation. MetricMeasureColumn is nullable
            // with no default, so it stays NULL for them.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns
               WHERE TABLE_NAME = 'AlertsLogAlertActionTemplates' AND COLUMN_NAME = 'TimeAggregation')
BEGIN
    ALTER TABLE [dbo].[AlertsLogAlertActionTemplates]
        ADD [TimeAggregation] NVARCHAR(30) NOT NULL
            CONSTRAINT [DF_AlertsLogAlertActionTemplates_TimeAggregation] DEFAULT(N'Count')
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns
               WHERE TABLE_NAME = 'AlertsLogAlertActionTemplates' AND COLUMN_NAME = 'MetricMeasureColumn')
BEGIN
    ALTER TABLE [dbo].[AlertsLogAlertActionTemplates]
        ADD [MetricMeasureColumn] NVARCHAR(256) NULL
END
GO
");
            // The conversion runs only while the column is still int. DECIMAL(18, 8) keeps 10
            // digits before the point, enough for any int value up to 2147483647.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns
           WHERE TABLE_NAME = 'AlertsLogAlertActionTemplates'
             AND COLUMN_NAME = 'ThresholdValue'
             AND DATA_TYPE = 'int')
BEGIN
    ALTER TABLE [dbo].[AlertsLogAlertActionTemplates]
        ALTER COLUMN [ThresholdValue] DECIMAL(18, 8) NOT NULL
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
