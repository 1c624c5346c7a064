/*
 * Adds GenerateDiagnosis, Complaint and NotifiedAtUtc to DeviceDiagnosticBundles, each only if
 * COL_LENGTH shows it missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4914, "#15448 Add DeviceDiagnosticBundles.GenerateDiagnosis, Complaint, NotifiedAtUtc")]
    public class Migration4914 : Migration
    {
        public override void Up()
        {
            // GenerateDiagnosis is NOT NULL, so it carries the named default 0. SQL Server writes
            // that default into rows already in the table, which adding a NOT NULL column without
            // a default would not allow.
            Execute.Sql(@"
IF COL_LENGTH('dbo.DeviceDiagnosticBundles', 'GenerateDiagnosis') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [GenerateDiagnosis] BIT NOT NULL
        CONSTRAINT [DF_DeviceDiagnosticBundles_GenerateDiagnosis] DEFAULT(0)
END
GO
IF COL_LENGTH('dbo.DeviceDiagnosticBundles', 'Complaint') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [Complaint] NVARCHAR(1000) NULL
END
GO
IF COL_LENGTH('dbo.DeviceDiagnosticBundles', 'NotifiedAtUtc') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [NotifiedAtUtc] DATETIME NULL
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
