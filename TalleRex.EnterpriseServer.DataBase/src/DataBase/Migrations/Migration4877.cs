using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add AlertsTemplates.AzureRuleId and AzureTargetResourceId.
    ///
    /// Azure Alert Rules imported from an Azure Monitor alert-rule filter are
    /// original-owned rules carrying the Azure rule's ARM ID (the correlation key
    /// for the ongoing sync) and the Azure target resource ID (the monitored resource
    /// the agent-side Azure Metric collector watches, AlertSource="AzureMetric").
    /// Both are NULL for every other alert source. Fresh installs get the columns
    /// from MS.sql; this migration adds them on existing installs. Matches the
    /// InstallerLite creation migration 4877.
    /// </summary>
    [Migration(4877, "#15117: Add AlertsTemplates.AzureRuleId and AzureTargetResourceId (correlation key and target for alert rules imported from Azure)")]
    public class Migration4877 : Migration
    {
        /// <summary>
        /// Both columns are nullable, so existing rows and other alert sources keep NULL and no
        /// backfill is needed.
        /// </summary>
        public override void Up()
        {
            // Each column has its own existence check, so a half-applied earlier run can be
            // finished by re-running.
            Execute.Sql(
@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'AlertsTemplates') AND name = 'AzureRuleId')
BEGIN
    ALTER TABLE [dbo].[AlertsTemplates] ADD AzureRuleId NVARCHAR(500) NULL;
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'AlertsTemplates') AND name = 'AzureTargetResourceId')
BEGIN
    ALTER TABLE [dbo].[AlertsTemplates] ADD AzureTargetResourceId NVARCHAR(500) NULL;
END
GO
");
        }

        /// <summary>
        /// Down is empty, so rolling back keeps both columns.
        /// </summary>
        public override void Down()
        {
        }
    }
}
