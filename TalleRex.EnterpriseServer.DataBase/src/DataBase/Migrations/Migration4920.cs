/*
 * Adds a nullable NVARCHAR(MAX) TimelineJson column to DeviceDiagnosticAnalyses. A COL_LENGTH
 * check makes a rerun skip it, and Down leaves the column in place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4920, "#16302 Add DeviceDiagnosticAnalyses.TimelineJson")]
public class Migration4920 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"
IF COL_LENGTH('dbo.DeviceDiagnosticAnalyses', 'TimelineJson') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticAnalyses] ADD [TimelineJson] NVARCHAR(MAX) NULL
END
GO
");
    }

    public override void Down()
    {
    }
}
