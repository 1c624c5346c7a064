/*
 * Adds three nullable progress columns to the existing DeviceDiagnosticBundles table, and only
 * when that table is already there. Each column has its own existence check, so a rerun or a
 * partly applied earlier run adds just the columns still missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4907, "#15463 Add collection progress columns to DeviceDiagnosticBundles")]
    public class Migration4907 : Migration
    {
        public override void Up()
        {
            // No new column has a default, so every row already in the table reads NULL for all
            // three until the service writes values. If the table itself is absent, the whole
            // block is skipped instead of failing.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]') AND type = N'U')
BEGIN
    -- 0-100, clamped by the service. TINYINT because it is a percentage and nothing else.
    IF NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'ProgressPercent' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
        ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [ProgressPercent] TINYINT NULL;

    -- Shown verbatim in the panel, so it is a sentence for a person, not a status code.
    IF NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'ProgressStage' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
        ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [ProgressStage] NVARCHAR(200) NULL;

    -- Without the timestamp, ""collecting hardware health, 40%"" reads the same whether it arrived
    -- four seconds or four hours ago, and those mean opposite things.
    IF NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'ProgressAtUtc' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
        ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [ProgressAtUtc] DATETIME NULL;
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
