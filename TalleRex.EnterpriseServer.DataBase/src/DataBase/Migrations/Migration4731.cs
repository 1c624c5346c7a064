/*
 * Points the SimpleDNS provider rows at one provider type and leaves one of them visible. IDs 9
 * and 28 are flagged DisableAutoDiscovery. ID 35 is retargeted and flagged. ID 36 is retargeted,
 * renamed and has its flag cleared. The script then moves the SimpleDnsUrl default of IDs 35 and
 * 36 from port 8080 to 8053, and adds the row for 36 if it is missing. Each step is guarded by an
 * existence check or by a WHERE on the current value, so a rerun changes nothing further.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4731, "Migrate SimpleDNS and SimpleDNS80 providers to Core Server (SimpleDnsPlus v8/v9)")]
    public class Migration4731 : FluentMigrator.Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
-----------------------------------------------------------------------------------
-- Migrate all SimpleDNS providers to the new Core Server assembly and hide all
-- legacy entries from the Add Server provider list.
--
-- ProviderID  9 (SimpleDNS Plus 4.x): hidden — legacy assembly removed
-- ProviderID 28 (SimpleDNS Plus 5.x): hidden — legacy assembly removed
-- ProviderID 35 (SimpleDNS Plus 6.x): retargeted to Core assembly and hidden —
--   existing services continue to function via the new provider
-- ProviderID 36 (SimpleDNS Plus 8.x): retargeted to Core assembly, renamed to
--   'Simple DNS Plus (v8/v9)', remains visible as the single active entry
--
-- Default URL updated from port 8080 (v7 and earlier) to 8053 (v9 default).
-- Only rows still holding the old default are updated; custom URLs are unchanged.
-----------------------------------------------------------------------------------

-- 1. Hide ProviderID 9 (SimpleDNS Plus 4.x) — legacy assembly removed
IF EXISTS (SELECT 1 FROM [dbo].[Providers] WHERE [ProviderID] = 9)
BEGIN
    UPDATE [dbo].[Providers]
    SET [DisableAutoDiscovery] = 1
    WHERE [ProviderID] = 9
END
GO

-- 2. Hide ProviderID 28 (SimpleDNS Plus 5.x) — legacy assembly removed
IF EXISTS (SELECT 1 FROM [dbo].[Providers] WHERE [ProviderID] = 28)
BEGIN
    UPDATE [dbo].[Providers]
    SET [DisableAutoDiscovery] = 1
    WHERE [ProviderID] = 28
END
GO

-- 3. Retarget ProviderID 35 to Core assembly and hide from Add Server list
IF EXISTS (SELECT 1 FROM [dbo].[Providers] WHERE [ProviderID] = 35)
BEGIN
    UPDATE [dbo].[Providers]
    SET [ProviderType]         = N'SimpleDnsPlus, TalleRex.Core.Providers.DNS.SimpleDNS',
        [DisplayName]          = N'Simple DNS Plus (legacy v6)',
        [DisableAutoDiscovery] = 1
    WHERE [ProviderID] = 35
END
GO

-- 4. Retarget ProviderID 36 to Core assembly — this is the single active entry
IF EXISTS (SELECT 1 FROM [dbo].[Providers] WHERE [ProviderID] = 36)
BEGIN
    UPDATE [dbo].[Providers]
    SET [ProviderType]         = N'SimpleDnsPlus, TalleRex.Core.Providers.DNS.SimpleDNS',
        [DisplayName]          = N'Simple DNS Plus (v8/v9)',
        [DisableAutoDiscovery] = NULL
    WHERE [ProviderID] = 36
END
GO

-- 5. Update default URL from port 8080 to 8053 for ProviderID 36
UPDATE [dbo].[ServiceDefaultProperties]
SET    [PropertyValue] = N'http://127.0.0.1:8053'
WHERE  [ProviderID]    = 36
  AND  [PropertyName]  = N'SimpleDnsUrl'
  AND  [PropertyValue] = N'http://127.0.0.1:8080'
GO

-- 6. Insert default URL row for ProviderID 36 if absent
IF NOT EXISTS (
    SELECT 1 FROM [dbo].[ServiceDefaultProperties]
    WHERE [ProviderID] = 36 AND [PropertyName] = N'SimpleDnsUrl'
)
BEGIN
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue])
    VALUES (36, N'SimpleDnsUrl', N'http://127.0.0.1:8053')
END
GO

-- 7. Update default URL from port 8080 to 8053 for ProviderID 35 (legacy)
UPDATE [dbo].[ServiceDefaultProperties]
SET    [PropertyValue] = N'http://127.0.0.1:8053'
WHERE  [ProviderID]    = 35
  AND  [PropertyName]  = N'SimpleDnsUrl'
  AND  [PropertyValue] = N'http://127.0.0.1:8080'
GO
");
        }

        public override void Down()
        {
        }
    }
}
