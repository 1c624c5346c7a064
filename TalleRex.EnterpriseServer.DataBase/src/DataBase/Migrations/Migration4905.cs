/*
 * Adds download-link columns to DeviceDiagnosticBundles and a unique index on the link token, in
 * two Execute.Sql calls. The first call does nothing unless the table exists, and it adds each of
 * the seven columns only when that column is absent, so a partly applied schema gets completed.
 * The second call runs only when DownloadTokenGuid exists, so when the table is absent both calls
 * change nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// 15452: columns for bundle download links. The link is one factor and the pincode a
    /// second, delivered separately; who the link went to and how often it was used are
    /// recorded alongside.
    /// </summary>
    [Migration(4905, "#15452 Add download link columns to DeviceDiagnosticBundles")]
    public class Migration4905 : Migration
    {
        /// <summary>
        /// Applies the migration
        /// </summary>
        public override void Up()
        {
            // DownloadCount is the only NOT NULL column. SQL Server can add a NOT NULL column to a
            // table that already has rows only with a default, which puts 0 into each existing
            // bundle. The default constraint is named, so it can be found by that name rather than
            // a generated one. The other columns are nullable, so existing rows read NULL, meaning
            // no link has been minted for them.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]') AND type = N'U')
BEGIN
    IF NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'DownloadTokenGuid' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
        ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [DownloadTokenGuid] UNIQUEIDENTIFIER NULL;

    IF NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'DownloadTokenCreatedAtUtc' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
        ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [DownloadTokenCreatedAtUtc] DATETIME NULL;

    IF NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'DownloadTokenExpiresAtUtc' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
        ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [DownloadTokenExpiresAtUtc] DATETIME NULL;

    -- Second factor, delivered separately from the link. Short-lived and single-purpose, stored
    -- the same way the password-reset flow stores its pincode in AccessTokens.SmsResponse.
    IF NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'DownloadPincode' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
        ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [DownloadPincode] NVARCHAR(16) NULL;

    -- Who the link was sent to, so a redemption is attributable.
    IF NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'DownloadSentTo' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
        ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [DownloadSentTo] NVARCHAR(300) NULL;

    IF NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'DownloadCount' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
        ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [DownloadCount] INT NOT NULL CONSTRAINT [DF_DeviceDiagnosticBundles_DownloadCount] DEFAULT(0);

    IF NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'LastDownloadedAtUtc' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
        ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [LastDownloadedAtUtc] DATETIME NULL;

END
GO
");
            // This index is kept in its own call so that it is compiled after the first call has
            // added DownloadTokenGuid, which it names in both its key and its filter. The unique
            // index rejects a second bundle with the same token.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.columns WHERE [name] = N'DownloadTokenGuid' AND [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]'))
BEGIN
    -- Filtered: most bundles never have a link minted, and NULL must not collide.
    IF NOT EXISTS (SELECT NULL FROM sys.indexes WHERE [object_id] = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]') AND [name] = N'IDX_DeviceDiagnosticBundles_DownloadTokenGuid')
        CREATE UNIQUE NONCLUSTERED INDEX [IDX_DeviceDiagnosticBundles_DownloadTokenGuid]
            ON [dbo].[DeviceDiagnosticBundles] ([DownloadTokenGuid])
            WHERE [DownloadTokenGuid] IS NOT NULL;
END
GO
");
        }

        /// <summary>
        /// Reverts the migration
        /// </summary>
        public override void Down()
        {
        }
    }
}
