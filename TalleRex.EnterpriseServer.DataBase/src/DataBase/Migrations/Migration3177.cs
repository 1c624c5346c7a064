/*
 * Rewrites the ProviderType of the IIS60, IIS70, IIS80 and IIS100 provider rows and sets
 * UseLegacyServerByDefault to 1 on each, but only when some Providers row has GroupID 2.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3177, "Revert IIS provider")]
    public class Migration3177 : Migration
    {
        public override void Up()
        {
            // The four UPDATEs match by ProviderName, so a name that is absent changes no rows;
            // migration 3179 runs the same statements with the flag set back to 0.
            Execute.Sql("IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [GroupID] = 2)\r\nBEGIN\r\nUPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs60, TalleRex.Providers.Web.IIs', [UseLegacyServerByDefault] = 1 WHERE [ProviderName] = 'IIS60'\r\nUPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs70, TalleRex.Providers.Web.IIs', [UseLegacyServerByDefault] = 1 WHERE [ProviderName] = 'IIS70'\r\nUPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs80, TalleRex.Providers.Web.IIs', [UseLegacyServerByDefault] = 1 WHERE [ProviderName] = 'IIS80'\r\nUPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs100, TalleRex.Providers.Web.IIs', [UseLegacyServerByDefault] = 1 WHERE [ProviderName] = 'IIS100'\r\nEND\r\nGO");
        }

        public override void Down()
        {
        }
    }
}
