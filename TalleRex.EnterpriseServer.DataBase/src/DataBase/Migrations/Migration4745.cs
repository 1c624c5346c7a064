using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FTP provider consolidation: retire the obsolete MSFTP60/MSFTP70/MSFTP80 provider rows
    /// and migrate every service / default-properties / editor-control reference to MSFTP100.
    /// Provider type and editor control of the remaining rows are redirected to MsFTP10.
    /// </summary>
    [Migration(4745, "FTP provider consolidation: retire MSFTP60/70/80 rows, migrate services to MSFTP100, redirect ProviderType/EditorControl to MsFTP10")]
    public class Migration4745 : Migration
    {
        /// <summary>
        /// Fully qualified type name, in the form "Namespace.Type, Assembly", written into
        /// Providers.ProviderType for every ID below.
        /// </summary>
        private const string NewProviderType = "TalleRex.Core.Providers.FTP.IIs.MsFTP10, TalleRex.Core.Providers.FTP.IIs";
        /// <summary>
        /// These IDs are fixed row keys in Providers; Up and Down both depend on them matching the
        /// seeded rows.
        /// </summary>
        private const int IdMsFTP60 = 3;
        private const int IdMsFTP70 = 102;
        private const int IdMsFTP80 = 106;
        private const int IdMsFTP100 = 109;

        /// <summary>
        /// Order matters: services are moved to MSFTP100 before the retired provider rows are
        /// deleted, so no Services row is left pointing at a removed provider.
        /// </summary>
        public override void Up()
        {
            // 1. Rewrite every provider referencing MSFTP60/70/80 (and MSFTP100 itself) to point
            //    to the new MSFTP10 descriptor.
            Execute.Sql($@"UPDATE [dbo].[Providers]
SET [ProviderType] = N'{NewProviderType}'
WHERE [ProviderID] IN ({IdMsFTP60}, {IdMsFTP70}, {IdMsFTP80}, {IdMsFTP100});");

            // 2. Keep the EditorControl field aligned so the admin UI does not point at a
            //    deleted control.
            Execute.Sql($@"UPDATE [dbo].[Providers]
SET [EditorControl] = N'MSFTP10'
WHERE [ProviderID] IN ({IdMsFTP60}, {IdMsFTP70}, {IdMsFTP80}, {IdMsFTP100});");

            // 3. Retarget service rows to MSFTP100.
            Execute.Sql($@"UPDATE [dbo].[Services]
SET [ProviderID] = {IdMsFTP100}
WHERE [ProviderID] IN ({IdMsFTP60}, {IdMsFTP70}, {IdMsFTP80});");

            // 4. Remove stale default-properties rows for the retired provider IDs.
            Execute.Sql($@"DELETE FROM [dbo].[ServiceDefaultProperties]
WHERE [ProviderID] IN ({IdMsFTP60}, {IdMsFTP70}, {IdMsFTP80});");

            // 5. Remove the retired provider rows entirely.
            Execute.Sql($@"DELETE FROM [dbo].[Providers]
WHERE [ProviderID] IN ({IdMsFTP60}, {IdMsFTP70}, {IdMsFTP80});");
        }

        /// <summary>
        /// Down re-inserts the retired rows with explicit ProviderIDs, so it fails if those IDs
        /// already exist; MSFTP80 is given the MSFTP70 editor control.
        /// </summary>
        public override void Down()
        {
            // Restoring the retired provider rows is best-effort. Existing services already
            // retargeted to MSFTP100 are NOT rolled back.
            Execute.Sql($@"
INSERT INTO [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
VALUES
({IdMsFTP60},  3, N'MSFTP60',  N'Microsoft FTP Server 6.0',  N'TalleRex.Providers.FTP.MsFTP, TalleRex.Providers.FTP.IIs60',   N'MSFTP60', NULL),
({IdMsFTP70},  3, N'MSFTP70',  N'Microsoft FTP Server 7.0',  N'TalleRex.Providers.FTP.MsFTP, TalleRex.Providers.FTP.IIs70',   N'MSFTP70', NULL),
({IdMsFTP80},  3, N'MSFTP80',  N'Microsoft FTP Server 8.0',  N'TalleRex.Providers.FTP.MsFTP80, TalleRex.Providers.FTP.IIs80', N'MSFTP70', NULL);");

            // Restore MSFTP100's type / editor binding.
            Execute.Sql($@"UPDATE [dbo].[Providers]
SET [ProviderType] = N'TalleRex.Providers.FTP.MsFTP100, TalleRex.Providers.FTP.IIs100',
    [EditorControl] = N'MSFTP70'
WHERE [ProviderID] = {IdMsFTP100};");
        }
    }
}
