/*
 * Creates the DeviceDiagnosticBundles table and its three secondary indexes in one guarded batch,
 * only when no user table of that name exists. Each row ties a bundle to a Device row through
 * DeviceId. The unique BundleGuid index, the per-device listing index and the status-and-expiry
 * index give lookup by public id, newest-first listing and the retention sweep their own access
 * paths.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// 15449: create the DeviceDiagnosticBundles table. One row per diagnostic bundle requested
    /// for a device: its lifecycle, who asked and how, where the bundle landed, and the digest
    /// extracted from it at upload.
    /// </summary>
    [Migration(4904, "#15449 Add DeviceDiagnosticBundles table")]
    public class Migration4904 : Migration
    {
        /// <summary>
        /// Applies the migration
        /// </summary>
        public override void Up()
        {
            // The indexes sit inside the same BEGIN block as CREATE TABLE, so a database where the
            // table already exists gets no indexes from this script. Status, Profile and
            // TriggerSource are TINYINT codes with defaults, so a row inserted with only
            // BundleGuid and DeviceId starts as a Pending, Standard, Manual bundle stamped with
            // GETUTCDATE(). ON DELETE CASCADE removes a device's bundle rows when its Device row
            // is deleted. The unique index makes a second row with the same BundleGuid fail to
            // insert, and RequestedAtUtc DESC matches newest-first listing for one device.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceDiagnosticBundles]') AND type = N'U')
BEGIN
    CREATE TABLE [dbo].[DeviceDiagnosticBundles](
        [Id] INT IDENTITY(1,1) NOT NULL,
        -- Public identifier. The blob name is derived from this, never from client input.
        [BundleGuid] UNIQUEIDENTIFIER NOT NULL,
        [DeviceId] INT NOT NULL,
        -- Organization the device belonged to when the bundle was requested; retrieval is
        -- scoped by it, so it is stored rather than resolved again at read time.
        [OrgItemId] INT NULL,
        -- Collection profile: 0 = AgentLogs (legacy), 1 = Standard, 2 = Full.
        [Profile] TINYINT NOT NULL DEFAULT(1),
        -- 0 = Pending, 1 = Available, 2 = Failed, 3 = Expired.
        [Status] TINYINT NOT NULL DEFAULT(0),
        -- 0 = Manual (technician), 1 = Automatic (health band transition).
        [TriggerSource] TINYINT NOT NULL DEFAULT(0),
        [TriggerReason] NVARCHAR(MAX) NULL,
        [RequestedByUserId] INT NULL,
        [RequestedAtUtc] DATETIME NOT NULL DEFAULT(GETUTCDATE()),
        -- When the agent finished collecting, as reported by the agent.
        [CollectedAtUtc] DATETIME NULL,
        -- When the upload was verified and the bundle became readable.
        [CompletedAtUtc] DATETIME NULL,
        [SizeBytes] BIGINT NULL,
        [ContentHash] NVARCHAR(128) NULL,
        [HashAlgorithm] NVARCHAR(32) NULL,
        -- Where the blob actually landed. Stored rather than re-derived so the purge task
        -- deletes exactly what was written even if the container setting changes later.
        [BlobContainer] NVARCHAR(256) NULL,
        [BlobName] NVARCHAR(512) NULL,
        -- A bundle whose collectors partly failed is still delivered; absence must never
        -- read as health, so the failure list travels with the metadata.
        [IsPartial] BIT NOT NULL DEFAULT(0),
        [FailedCollectors] NVARCHAR(MAX) NULL,
        -- Digest extracted from the bundle at upload so analysis and the panel never have to
        -- download the bundle to read it.
        [DigestJson] NVARCHAR(MAX) NULL,
        [DigestSchemaVersion] INT NULL,
        [ExpiresAtUtc] DATETIME NULL,
        CONSTRAINT [PK_DeviceDiagnosticBundles] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_DeviceDiagnosticBundles_Device] FOREIGN KEY ([DeviceId])
            REFERENCES [dbo].[Device] ([ID]) ON DELETE CASCADE
    )

    CREATE UNIQUE NONCLUSTERED INDEX [IDX_DeviceDiagnosticBundles_BundleGuid]
        ON [dbo].[DeviceDiagnosticBundles] ([BundleGuid] ASC)

    -- Panel listing: newest bundles for one device.
    CREATE NONCLUSTERED INDEX [IDX_DeviceDiagnosticBundles_DeviceId_RequestedAtUtc]
        ON [dbo].[DeviceDiagnosticBundles] ([DeviceId] ASC, [RequestedAtUtc] DESC)

    -- Retention sweep: expired available bundles and abandoned pending ones.
    CREATE NONCLUSTERED INDEX [IDX_DeviceDiagnosticBundles_Status_ExpiresAtUtc]
        ON [dbo].[DeviceDiagnosticBundles] ([Status] ASC, [ExpiresAtUtc] ASC)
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
