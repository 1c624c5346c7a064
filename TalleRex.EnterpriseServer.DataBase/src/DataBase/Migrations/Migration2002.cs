/*
 * Points the provider row named SmarterMail15 at the SmarterMail15 type in the SmarterMail
 * assembly. A rerun writes the same value again, and other providers are untouched.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2002, "Fix SmarterMail 15 provider ")]
    public class Migration2002 : Migration
    {
        public override void Up()
        {
			this.Execute.Sql(@"UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Mail.SmarterMail15, TalleRex.Providers.Mail.SmarterMail' WHERE [ProviderName] = 'SmarterMail15'");
        }

        public override void Down()
        {
        }
    }
}
