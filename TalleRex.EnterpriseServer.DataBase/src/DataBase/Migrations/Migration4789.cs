/*
 * Rewrites ProviderType for six Windows OS provider rows in dbo.Providers so they point at types
 * in the TalleRex.Core.Providers.OS.Windows assembly; Down writes back the per-version names. Each
 * value uses the .NET assembly-qualified form "Namespace.Type, Assembly", so the type is loaded
 * from the assembly named after the comma. Only ProviderType is set, and every other column of
 * these rows is unchanged.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4789, "Repoint Windows OS provider registrations to the deployed Core assembly (TalleRex.Core.Providers.OS.Windows). The flat-WindowsServer consolidation (!24746 / Migration4753) was reverted by PR #24751, so the OS Providers rows are back on the retired legacy TalleRex.Providers.OS.Windows* assemblies that Core.Server no longer ships -> OS-provider resolution fails on the Core server (e.g. SCHEDULE_TASK_DOMAIN_LOOKUP, and any task touching a Windows server's OS service). The revert restored the per-version Core classes (Windows2003..Windows2025), so each row is repointed to its matching deployed Core type. Only ProviderType is changed; GroupID/EditorControl/ProviderName are untouched. Windows2025 (ProviderID 2210) is already correct (Migration4583).")]
    public class Migration4789 : Migration
    {
        public override void Up()
        {
            // Each UPDATE matches on both ProviderID and ProviderName. A row whose id exists but
            // whose name differs, for example ProviderID 100 not named Windows2008, is skipped
            // rather than pointed at the wrong class. A missing row simply updates zero rows and
            // raises no error. The six statements are independent, so their order does not matter.
            // Provider rows not listed here keep whatever type they already have.
            Execute.Sql(@"
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Core.Providers.OS.Windows.Windows2003, TalleRex.Core.Providers.OS.Windows' WHERE [ProviderID] = 1    AND [ProviderName] = N'Windows2003';
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Core.Providers.OS.Windows.Windows2008, TalleRex.Core.Providers.OS.Windows' WHERE [ProviderID] = 100  AND [ProviderName] = N'Windows2008';
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Core.Providers.OS.Windows.Windows2012, TalleRex.Core.Providers.OS.Windows' WHERE [ProviderID] = 104  AND [ProviderName] = N'Windows2012';
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Core.Providers.OS.Windows.Windows2016, TalleRex.Core.Providers.OS.Windows' WHERE [ProviderID] = 107  AND [ProviderName] = N'Windows2016';
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Core.Providers.OS.Windows.Windows2019, TalleRex.Core.Providers.OS.Windows' WHERE [ProviderID] = 111  AND [ProviderName] = N'Windows2019';
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Core.Providers.OS.Windows.Windows2022, TalleRex.Core.Providers.OS.Windows' WHERE [ProviderID] = 2200 AND [ProviderName] = N'Windows2022';
");
        }

        public override void Down()
        {
            // Down uses the same ID-and-name match, so it reverts only rows that Up would have
            // touched. It does not check the current value, so it restores these exact strings
            // even if ProviderType was changed by other means in between.
            Execute.Sql(@"
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.OS.Windows2003, TalleRex.Providers.OS.Windows2003' WHERE [ProviderID] = 1    AND [ProviderName] = N'Windows2003';
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.OS.Windows2008, TalleRex.Providers.OS.Windows2008' WHERE [ProviderID] = 100  AND [ProviderName] = N'Windows2008';
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.OS.Windows2012, TalleRex.Providers.OS.Windows2012' WHERE [ProviderID] = 104  AND [ProviderName] = N'Windows2012';
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.OS.Windows2016, TalleRex.Providers.OS.Windows2016' WHERE [ProviderID] = 107  AND [ProviderName] = N'Windows2016';
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.OS.Windows2019, TalleRex.Providers.OS.Windows' WHERE [ProviderID] = 111  AND [ProviderName] = N'Windows2019';
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.OS.Windows2022, TalleRex.Providers.OS.Windows' WHERE [ProviderID] = 2200 AND [ProviderName] = N'Windows2022';
");
        }
    }
}
