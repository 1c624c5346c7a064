/*
 * Creates DeviceDiagnosticAnalyses, a per-bundle history of diagnoses with their status, trigger,
 * model details, result and token counts, plus two indexes for newest-first lookups. Up does
 * nothing if a table of that name already exists, so an existing table keeps whatever shape it
 * has.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The foreign key below needs DeviceDiagnosticBundles to exist when this runs; otherwise the
    /// CREATE TABLE fails.
    /// </summary>
    [Migration(4908, "#15464 Add DeviceDiagnosticAnalyses")]
    public class Migration4908 : Migration
    {
        public override void Up()
        {
            // Only BundleId is bound by a foreign key; DeviceId, OrgItemId and RequestedByUserId
            // are plain ints. A row inserted with just BundleId and DeviceId starts with Status 0,
            // TriggerSource 0 and RequestedAtUtc set to the current UTC time. Because
            // RequestedAtUtc is descending in both indexes, a newest-first query such as SELECT
            // TOP 1 ... WHERE BundleId = 7 ORDER BY RequestedAtUtc DESC reads the first entry of
            // the index range for that bundle.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceDiagnosticAnalyses]') AND type = N'U')
BEGIN
    CREATE TABLE [dbo].[DeviceDiagnosticAnalyses]
    (
        [Id] INT IDENTITY(1,1) NOT NULL,
        [BundleId] INT NOT NULL,
        [DeviceId] INT NOT NULL,
        [OrgItemId] INT NULL,
        -- 0 = Pending, 1 = Completed, 2 = Failed, 3 = Rejected (the model answered but the
        -- answer did not survive the evidence check), 4 = InsufficientEvidence.
        [Status] TINYINT NOT NULL DEFAULT(0),
        -- 0 = Manual (a technician asked), 1 = Automatic (on upload).
        [TriggerSource] TINYINT NOT NULL DEFAULT(0),
        [RequestedByUserId] INT NULL,
        [RequestedAtUtc] DATETIME NOT NULL DEFAULT(GETUTCDATE()),
        [CompletedAtUtc] DATETIME NULL,
        -- Traceability, and the reason this table keeps history: a diagnosis is only meaningful
        -- next to the model and prompt that produced it.
        [ModelName] NVARCHAR(200) NULL,
        [PromptVersion] NVARCHAR(64) NULL,
        [ResultSchemaVersion] INT NULL,
        -- The typed diagnosis. Prose in the panel is a rendering of this, never the source.
        [ResultJson] NVARCHAR(MAX) NULL,
        -- Why a diagnosis is Failed or Rejected, in words a technician can act on. A rejected
        -- answer is never shown as a diagnosis with a caveat - the reason is all there is.
        [FailureReason] NVARCHAR(MAX) NULL,
        -- Identity pseudonyms, so the panel can show real names without the model ever seeing
        -- them. JSON: { ""DEVICE-1"": ""ACCOUNTS-PC"", ""USER-1"": ""jsmith"" }
        [PseudonymMapJson] NVARCHAR(MAX) NULL,
        [InputTokens] INT NULL,
        [OutputTokens] INT NULL,
        [DurationMs] INT NULL,
        CONSTRAINT [PK_DeviceDiagnosticAnalyses] PRIMARY KEY CLUSTERED ([Id] ASC),
        -- Cascade: a purged bundle takes its diagnoses with it. They are derived from its digest
        -- and cannot be re-run once it is gone.
        CONSTRAINT [FK_DeviceDiagnosticAnalyses_Bundle] FOREIGN KEY ([BundleId])
            REFERENCES [dbo].[DeviceDiagnosticBundles] ([Id]) ON DELETE CASCADE
    )

    -- The panel always asks for the newest diagnosis of a given bundle.
    CREATE NONCLUSTERED INDEX [IDX_DeviceDiagnosticAnalyses_BundleId_RequestedAtUtc]
        ON [dbo].[DeviceDiagnosticAnalyses] ([BundleId] ASC, [RequestedAtUtc] DESC)

    -- And ""what has been diagnosed on this device lately"", for the device page.
    CREATE NONCLUSTERED INDEX [IDX_DeviceDiagnosticAnalyses_DeviceId_RequestedAtUtc]
        ON [dbo].[DeviceDiagnosticAnalyses] ([DeviceId] ASC, [RequestedAtUtc] DESC)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
