/*
 * Sets UseLegacyServerByDefault to 0 for the IIS60, IIS70, IIS80 and IIS100 provider rows and
 * rewrites their ProviderType, undoing the flag that migration 3177 set.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3179, "Update IIS provider")]
    public class Migration3179 : Migration
    {
        public override void Up()
        {
            // The whole block runs only if some Providers row has GroupID 2. Names that are absent
            // match no rows, and the ProviderType values written are the same ones 3177 wrote.
            Execute.Sql("IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [GroupID] = 2)\r\nBEGIN\r\nUPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs60, TalleRex.Providers.Web.IIs', [UseLegacyServerByDefault] = 0 WHERE [ProviderName] = 'IIS60'\r\nUPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs70, TalleRex.Providers.Web.IIs', [UseLegacyServerByDefault] = 0 WHERE [ProviderName] = 'IIS70'\r\nUPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs80, TalleRex.Providers.Web.IIs', [UseLegacyServerByDefault] = 0 WHERE [ProviderName] = 'IIS80'\r\nUPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs100, TalleRex.Providers.Web.IIs', [UseLegacyServerByDefault] = 0 WHERE [ProviderName] = 'IIS100'\r\nEND\r\nGO");
        }

        public override void Down()
        {
        }
    }
}
