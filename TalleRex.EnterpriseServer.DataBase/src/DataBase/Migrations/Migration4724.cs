/*
 * Deletes every Php4Path property for providers in resource group 2, both from the provider
 * defaults and from each existing service's own settings. The second delete reaches the provider
 * through Services, because ServiceProperties rows are keyed by service rather than by provider.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4724, "Remove legacy Php4Path from Web provider defaults and per-service settings")]
    public class Migration4724 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
DELETE sdp
FROM [dbo].[ServiceDefaultProperties] sdp
INNER JOIN [dbo].[Providers] p ON p.ProviderID = sdp.ProviderID
WHERE p.GroupID = 2
  AND sdp.PropertyName = N'Php4Path';

DELETE sp
FROM [dbo].[ServiceProperties] sp
INNER JOIN [dbo].[Services] s ON s.ServiceID = sp.ServiceID
INNER JOIN [dbo].[Providers] p ON p.ProviderID = s.ProviderID
WHERE p.GroupID = 2
  AND sp.PropertyName = N'Php4Path';
");
        }

        public override void Down()
        {
        }
    }
}
