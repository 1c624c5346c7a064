using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// GetDefenderTopRecommendations as Migration5039 made it, with the recommendation's product name
    /// (AzureDefenderMachineRecommendation.ProductName) read beside its name, which WindowsAgentController
    /// (TalleRex.EnterpriseServer.Code) hands on as DefenderRecommendationInfo.ProductName.
    /// </summary>
    [Migration(5055, "GetDefenderTopRecommendations: product name")]
    public class Migration5055 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"CREATE OR ALTER PROCEDURE [dbo].[GetDefenderTopRecommendations]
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
        -- HASH also fixes the join order as written (see Migration5039)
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
           r.[RecommendationName], r.[ProductName], r.[TotalMachineCount]
    FROM [top_n] t
    OUTER APPLY (
        SELECT MAX(mr.[RecommendationName]) AS [RecommendationName], MAX(mr.[ProductName]) AS [ProductName], COUNT(*) AS [TotalMachineCount]
        FROM [dbo].[AzureDefenderMachineRecommendation] mr
        WHERE mr.[OrgItemId] = @OrgItemId AND mr.[ResolvedAt] IS NULL AND mr.[RecommendationId] = t.[RecommendationId]
    ) r
    ORDER BY t.[ExposureImpact] DESC, t.[ExposedMachinesCount] DESC, t.[VulnerabilityId], t.[RecommendationId];
END
GO");
        }

        public override void Down()
        {
        }
    }
}
