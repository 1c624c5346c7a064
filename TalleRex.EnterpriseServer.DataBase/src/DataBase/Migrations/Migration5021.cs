/*
 * Sets UseLegacyServerByDefault to 0 only on the provider row whose ID and name both match; a row
 * with the same ID but another name is untouched.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5021, "#17496 Exchange 2019 services go to Core.Server by default")]
    public class Migration5021 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"UPDATE [dbo].[Providers] SET [UseLegacyServerByDefault] = 0 WHERE [ProviderID] = 93 AND [ProviderName] = N'Exchange2019';");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
