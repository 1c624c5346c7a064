/*
 * Drops the Core segment from provider assembly names in Providers.ProviderType, so 'A.B,
 * TalleRex.Providers.Core.Database' becomes 'A.B, TalleRex.Providers.Database'. The leading comma
 * and space limit the match to text that directly follows the type name.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3186, "#4279: Most providers look to be broken MySQL, SQL Server, SmarterMail, etc")]
    public class Migration3186 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"UPDATE Providers 
SET 
    ProviderType = REPLACE(ProviderType, ', TalleRex.Providers.Core.', ', TalleRex.Providers.')
WHERE ProviderType like '%, TalleRex.Providers.Core.%'
GO");
        }

        public override void Down()
        {
        }
    }
}
