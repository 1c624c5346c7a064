/*
 * Adds three columns to DeviceDiagnosticBundles: two nullable DATETIME columns and a non-null INT
 * counter. Each ALTER runs only when COL_LENGTH finds no such column, so running Up again skips
 * columns that are already present.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4985, "#15448 Add DeviceDiagnosticBundles.DispatchedAtUtc, DispatchExpiresAtUtc, DispatchCount")]
    public class Migration4985 : Migration
    {
        public override void Up()
        {
            // DispatchCount is NOT NULL, so its DEFAULT(0) constraint is what fills existing rows
            // when the column is added.
            Execute.Sql(@"
IF COL_LENGTH('dbo.DeviceDiagnosticBundles', 'DispatchedAtUtc') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [DispatchedAtUtc] DATETIME NULL
END
GO
IF COL_LENGTH('dbo.DeviceDiagnosticBundles', 'DispatchExpiresAtUtc') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [DispatchExpiresAtUtc] DATETIME NULL
END
GO
IF COL_LENGTH('dbo.DeviceDiagnosticBundles', 'DispatchCount') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [DispatchCount] INT NOT NULL
        CONSTRAINT [DF_DeviceDiagnosticBundles_DispatchCount] DEFAULT(0)
END
GO
");
        }

        /// <summary>
        /// Down is empty, so the columns and the default constraint stay after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
