/*
 * Creates DeviceDiagnosticAnalysisFeedback, which stores a technician's verdict on a diagnosis
 * together with the cause that was judged and the model and prompt behind it. The link to
 * DeviceDiagnosticAnalyses is a nullable AnalysisId whose foreign key sets it to NULL on delete,
 * so feedback rows outlive the diagnoses they judged.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Needs DeviceDiagnosticAnalyses to exist first, because the foreign key references it.
    /// </summary>
    [Migration(4909, "#15465 Add DeviceDiagnosticAnalysisFeedback")]
    public class Migration4909 : Migration
    {
        public override void Up()
        {
            // Traced: purging a bundle cascades to its analyses through the foreign key from
            // migration 4908. That deletion then sets AnalysisId to NULL here, while BundleId
            // keeps the old number. Verdict has no default, so every insert must supply it.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceDiagnosticAnalysisFeedback]') AND type = N'U')
BEGIN
    CREATE TABLE [dbo].[DeviceDiagnosticAnalysisFeedback]
    (
        [Id] INT IDENTITY(1,1) NOT NULL,
        -- Null once the diagnosis has been purged with its bundle. The verdict survives it.
        [AnalysisId] INT NULL,
        -- Kept as a plain int, not a foreign key: the bundle goes and this row stays.
        [BundleId] INT NULL,
        [DeviceId] INT NOT NULL,
        [OrgItemId] INT NULL,
        -- 0 = Agree, 1 = Disagree, 2 = PartlyRight, 3 = Undecided.
        [Verdict] TINYINT NOT NULL,
        -- What it actually turned out to be. The most valuable column in the table.
        [ActualCause] NVARCHAR(MAX) NULL,
        -- The top cause as it read when the verdict was given. A re-run replaces the diagnosis,
        -- and without this the verdict would drift onto a different answer than the one judged.
        [JudgedCause] NVARCHAR(MAX) NULL,
        [ModelName] NVARCHAR(200) NULL,
        [PromptVersion] NVARCHAR(64) NULL,
        [UserId] INT NULL,
        [CreatedAtUtc] DATETIME NOT NULL DEFAULT(GETUTCDATE()),
        CONSTRAINT [PK_DeviceDiagnosticAnalysisFeedback] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_DeviceDiagnosticAnalysisFeedback_Analysis] FOREIGN KEY ([AnalysisId])
            REFERENCES [dbo].[DeviceDiagnosticAnalyses] ([Id]) ON DELETE SET NULL
    )

    -- The panel asks what has been said about a given diagnosis.
    CREATE NONCLUSTERED INDEX [IDX_DeviceDiagnosticAnalysisFeedback_AnalysisId]
        ON [dbo].[DeviceDiagnosticAnalysisFeedback] ([AnalysisId] ASC)

    -- And the one that matters later: how has this prompt version been doing.
    CREATE NONCLUSTERED INDEX [IDX_DeviceDiagnosticAnalysisFeedback_PromptVersion_CreatedAtUtc]
        ON [dbo].[DeviceDiagnosticAnalysisFeedback] ([PromptVersion] ASC, [CreatedAtUtc] DESC)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
