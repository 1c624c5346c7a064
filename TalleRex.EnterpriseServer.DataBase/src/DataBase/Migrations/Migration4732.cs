/*
 * Flags SimpleDNS provider IDs 9 and 28 with DisableAutoDiscovery. It then redefines
 * GetGroupProviders so that the procedure lists only those providers of a group that do not have
 * the flag set.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4732, "Hide legacy SimpleDNS providers; fix GetGroupProviders to honour DisableAutoDiscovery")]
    public class Migration4732 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // ISNULL(DisableAutoDiscovery, 0) = 0 treats both NULL and 0 as visible, so a provider
            // with flag 1 drops out while one reset to NULL still appears. The GO before ALTER
            // PROCEDURE is needed because that statement must begin its own batch.
            Execute.Sql(@"
-- ProviderID 9  (SimpleDNS Plus 4.x) — legacy assembly removed; hide from Add Server list
IF EXISTS (SELECT 1 FROM [dbo].[Providers] WHERE [ProviderID] = 9)
BEGIN
    UPDATE [dbo].[Providers]
    SET [DisableAutoDiscovery] = 1
    WHERE [ProviderID] = 9
END
GO

-- ProviderID 28 (SimpleDNS Plus 5.x) — legacy assembly removed; hide from Add Server list
IF EXISTS (SELECT 1 FROM [dbo].[Providers] WHERE [ProviderID] = 28)
BEGIN
    UPDATE [dbo].[Providers]
    SET [DisableAutoDiscovery] = 1
    WHERE [ProviderID] = 28
END
GO

-- Fix GetGroupProviders to exclude providers where DisableAutoDiscovery = 1
ALTER PROCEDURE [dbo].[GetGroupProviders]
(
    @GroupID int
)
AS
SELECT
    PROV.ProviderID,
    PROV.GroupID,
    PROV.ProviderName,
    PROV.DisplayName,
    PROV.ProviderType,
    RG.GroupName + ' - ' + PROV.DisplayName AS ProviderName
FROM Providers AS PROV
INNER JOIN ResourceGroups AS RG ON PROV.GroupID = RG.GroupID
WHERE RG.GroupID = @GroupID
  AND ISNULL(PROV.DisableAutoDiscovery, 0) = 0
ORDER BY RG.GroupOrder, PROV.DisplayName
GO
");
        }

        public override void Down()
        {
        }
    }
}
