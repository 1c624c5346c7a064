/*
 * Sets DisableAutoDiscovery to 1 for two providers picked by name, only where it is 0 or NULL;
 * Down is empty, so rollback keeps it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2147, "#1221  No Autodiscover")]
    public class Migration2147 : Migration
    {
        public override void Down()
        {
        }

        public override void Up()
        {
            Execute.Sql(@"
UPDATE Providers SET DisableAutoDiscovery=1 WHERE ProviderName IN ('Godaddy', 'Authorize') AND ISNULL(DisableAutoDiscovery,0)=0;
GO");
        }
    }
}
