/*
 * Deletes the ViewerTokenAuth property for provider 162 from the provider's default settings and
 * from every service already created on that provider.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4663, "Remove ViewerTokenAuth service setting from Matomo provider — per-site viewer users are now used instead")]
    public class Migration4663 : Migration
    {
        public override void Up()
        {
            // The first DELETE clears the default, so services created later no longer get the
            // property. The join to Services limits the second DELETE to properties of services on
            // provider 162.
            Execute.Sql(@"
-- Remove the ViewerTokenAuth default from the Matomo provider definition
DELETE FROM [dbo].[ServiceDefaultProperties]
WHERE [ProviderID] = 162
  AND [PropertyName] = N'ViewerTokenAuth'
GO

-- Remove ViewerTokenAuth from any already-configured Matomo service instances
DELETE sp
FROM [dbo].[ServiceProperties] sp
INNER JOIN [dbo].[Services] s ON s.ServiceID = sp.ServiceID
WHERE s.ProviderID = 162
  AND sp.PropertyName = N'ViewerTokenAuth'
GO
");
        }

        public override void Down()
        {
        }
    }
}
