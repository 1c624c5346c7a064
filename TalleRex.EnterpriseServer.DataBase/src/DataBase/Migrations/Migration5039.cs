/*
 * Up adds three nonclustered indexes led by OrgItemId, drops three older indexes, and recreates
 * the stored procedure GetDefenderTopRecommendations; Down drops the procedure, recreates the old
 * indexes and removes the new ones. Every index and procedure step is wrapped in an existence
 * check, so running either direction again skips work already done. The GO separators split the
 * script into batches. CREATE PROCEDURE must open its own batch in T-SQL, which is why a GO comes
 * directly before it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// TransactionBehavior.None runs the script outside a migration transaction, so batches that
    /// succeed before a failing one stay applied; the existence guards let a second run continue
    /// from that point.
    /// </summary>
    [Migration(5039, TransactionBehavior.None, "#18011: Customer Snapshot Report - GetDefenderTopRecommendations and Defender indexes by organization")]
    public class Migration5039 : Migration
    {
        /// <summary>
        /// The new OrgItemId/ResolvedAt indexes match the filters in the procedure, and they are
        /// created before the old Id and MachineId indexes are dropped.
        /// </summary>
        public override void Up()
        {
            // For one organization, the procedure counts each linked vulnerability/recommendation
            // pair over the machines where both are unresolved. It keeps the top @Count pairs by
            // numeric CvssV3, then by that machine count, with the two ids as final tie-breakers
            // so the order is stable. For example, a CvssV3 of '7.5' ranks as 7.5, while NULL or
            // non-numeric text becomes 0 through TRY_CONVERT and ISNULL. OUTER APPLY then adds the
            // recommendation's name and its unresolved row count across the organization, taking
            // MAX because the name can appear on many rows.
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderMachineVulnerability_OrgItemId_ResolvedAt'
               AND object_id = OBJECT_ID(N'dbo.AzureDefenderMachineVulnerability'))
    CREATE NONCLUSTERED INDEX [IX_AzureDefenderMachineVulnerability_OrgItemId_ResolvedAt]
        ON [dbo].[AzureDefenderMachineVulnerability] ([OrgItemId], [ResolvedAt], [MachineId])
        INCLUDE ([VulnerabilityId]);

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderMachineRecommendation_OrgItemId_ResolvedAt'
               AND object_id = OBJECT_ID(N'dbo.AzureDefenderMachineRecommendation'))
    CREATE NONCLUSTERED INDEX [IX_AzureDefenderMachineRecommendation_OrgItemId_ResolvedAt]
        ON [dbo].[AzureDefenderMachineRecommendation] ([OrgItemId], [ResolvedAt], [RecommendationId], [MachineId])
        INCLUDE ([RecommendationName]);

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderRecommendationVulnerabilities_OrgItemId'
               AND object_id = OBJECT_ID(N'dbo.AzureDefenderRecommendationVulnerabilities'))
    CREATE NONCLUSTERED INDEX [IX_AzureDefenderRecommendationVulnerabilities_OrgItemId]
        ON [dbo].[AzureDefenderRecommendationVulnerabilities] ([OrgItemId], [RecommendationId], [VulnerabilityId]);
GO

IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderMachineVulnerability_Id'
           AND object_id = OBJECT_ID(N'dbo.AzureDefenderMachineVulnerability'))
    DROP INDEX [IX_AzureDefenderMachineVulnerability_Id] ON [dbo].[AzureDefenderMachineVulnerability];

IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderMachineRecommendation_Id'
           AND object_id = OBJECT_ID(N'dbo.AzureDefenderMachineRecommendation'))
    DROP INDEX [IX_AzureDefenderMachineRecommendation_Id] ON [dbo].[AzureDefenderMachineRecommendation];

IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderMachineRecommendation_MachineId'
           AND object_id = OBJECT_ID(N'dbo.AzureDefenderMachineRecommendation'))
    DROP INDEX [IX_AzureDefenderMachineRecommendation_MachineId] ON [dbo].[AzureDefenderMachineRecommendation];
GO

IF OBJECT_ID(N'[dbo].[GetDefenderTopRecommendations]', N'P') IS NOT NULL
    DROP PROCEDURE [dbo].[GetDefenderTopRecommendations]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetDefenderTopRecommendations]
    @OrgItemId int,
    @Count     int
AS
BEGIN
    SET NOCOUNT ON;

    WITH [pairs] AS (
        SELECT mv.[VulnerabilityId], rv.[RecommendationId], COUNT(*) AS [ExposedMachinesCount]
        FROM [dbo].[AzureDefenderMachineVulnerability] mv
        INNER JOIN [dbo].[AzureDefenderRecommendationVulnerabilities] rv
            ON rv.[OrgItemId] = @OrgItemId AND rv.[VulnerabilityId] = mv.[VulnerabilityId]
        -- HASH also fixes the join order as written (see the migration summary)
        INNER HASH JOIN [dbo].[AzureDefenderMachineRecommendation] mr
            ON mr.[OrgItemId] = @OrgItemId AND mr.[ResolvedAt] IS NULL
           AND mr.[RecommendationId] = rv.[RecommendationId] AND mr.[MachineId] = mv.[MachineId]
        WHERE mv.[OrgItemId] = @OrgItemId AND mv.[ResolvedAt] IS NULL
        GROUP BY mv.[VulnerabilityId], rv.[RecommendationId]
    ), [top_n] AS (
        SELECT TOP (@Count) p.[VulnerabilityId], p.[RecommendationId], p.[ExposedMachinesCount],
               ISNULL(TRY_CONVERT(float, v.[CvssV3]), 0) AS [ExposureImpact], v.[Severity]
        FROM [pairs] p
        INNER JOIN [dbo].[AzureDefenderVulnerability] v ON v.[Id] = p.[VulnerabilityId]
        ORDER BY [ExposureImpact] DESC, p.[ExposedMachinesCount] DESC, p.[VulnerabilityId], p.[RecommendationId]
    )
    SELECT t.[VulnerabilityId], t.[RecommendationId], t.[ExposedMachinesCount], t.[ExposureImpact], t.[Severity],
           r.[RecommendationName], r.[TotalMachineCount]
    FROM [top_n] t
    OUTER APPLY (
        SELECT MAX(mr.[RecommendationName]) AS [RecommendationName], COUNT(*) AS [TotalMachineCount]
        FROM [dbo].[AzureDefenderMachineRecommendation] mr
        WHERE mr.[OrgItemId] = @OrgItemId AND mr.[ResolvedAt] IS NULL AND mr.[RecommendationId] = t.[RecommendationId]
    ) r
    ORDER BY t.[ExposureImpact] DESC, t.[ExposedMachinesCount] DESC, t.[VulnerabilityId], t.[RecommendationId];
END
GO
");
        }

        /// <summary>
        /// Down undoes Up in reverse order: the procedure is dropped first, then the single-column
        /// indexes on Id and MachineId are recreated before the composite indexes are removed.
        /// </summary>
        public override void Down()
        {
            // No earlier definition of GetDefenderTopRecommendations is recreated, so after this
            // runs the database has no procedure by that name.
            Execute.Sql(@"
IF OBJECT_ID(N'[dbo].[GetDefenderTopRecommendations]', N'P') IS NOT NULL
    DROP PROCEDURE [dbo].[GetDefenderTopRecommendations]
GO

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderMachineVulnerability_Id'
               AND object_id = OBJECT_ID(N'dbo.AzureDefenderMachineVulnerability'))
    CREATE INDEX [IX_AzureDefenderMachineVulnerability_Id] ON [dbo].[AzureDefenderMachineVulnerability] ([Id]);

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderMachineRecommendation_Id'
               AND object_id = OBJECT_ID(N'dbo.AzureDefenderMachineRecommendation'))
    CREATE INDEX [IX_AzureDefenderMachineRecommendation_Id] ON [dbo].[AzureDefenderMachineRecommendation] ([Id]);

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderMachineRecommendation_MachineId'
               AND object_id = OBJECT_ID(N'dbo.AzureDefenderMachineRecommendation'))
    CREATE INDEX [IX_AzureDefenderMachineRecommendation_MachineId] ON [dbo].[AzureDefenderMachineRecommendation] ([MachineId]);
GO

IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderMachineVulnerability_OrgItemId_ResolvedAt'
           AND object_id = OBJECT_ID(N'dbo.AzureDefenderMachineVulnerability'))
    DROP INDEX [IX_AzureDefenderMachineVulnerability_OrgItemId_ResolvedAt] ON [dbo].[AzureDefenderMachineVulnerability];

IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderMachineRecommendation_OrgItemId_ResolvedAt'
           AND object_id = OBJECT_ID(N'dbo.AzureDefenderMachineRecommendation'))
    DROP INDEX [IX_AzureDefenderMachineRecommendation_OrgItemId_ResolvedAt] ON [dbo].[AzureDefenderMachineRecommendation];

IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'IX_AzureDefenderRecommendationVulnerabilities_OrgItemId'
           AND object_id = OBJECT_ID(N'dbo.AzureDefenderRecommendationVulnerabilities'))
    DROP INDEX [IX_AzureDefenderRecommendationVulnerabilities_OrgItemId] ON [dbo].[AzureDefenderRecommendationVulnerabilities];
GO
");
        }
    }
}
