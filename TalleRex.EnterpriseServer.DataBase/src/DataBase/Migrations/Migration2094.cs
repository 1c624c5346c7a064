#if NETCOREAPP
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2094, "HyperV2019 EditorControl")]
    public class Migration2094 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE Providers SET EditorControl='HyperV2019' WHERE ProviderName='HyperV2019'
            ");
        }

        public override void Down()
        {
        }
    }
}
#endif
