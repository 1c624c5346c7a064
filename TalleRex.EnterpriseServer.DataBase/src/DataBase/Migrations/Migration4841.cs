/*
 * Gives every provider in GroupID 45 a RemoteAppTrustedRdpPublisherThumbprints default property
 * with an empty value, and Down deletes that property from the same providers.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4841, "RDS: add RemoteAppTrustedRdpPublisherThumbprints service setting")]
    public class Migration4841 : Migration
    {
        public override void Up()
        {
            // NOT EXISTS skips providers that already have the property, so reruns add no
            // duplicates and existing values stay untouched.
            Execute.Sql(@"
INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue])
SELECT p.[ProviderID], N'RemoteAppTrustedRdpPublisherThumbprints', N''
FROM [dbo].[Providers] p
WHERE p.[GroupID] = 45
  AND NOT EXISTS (
    SELECT NULL FROM [dbo].[ServiceDefaultProperties] sdp
    WHERE sdp.[ProviderID] = p.[ProviderID]
      AND sdp.[PropertyName] = N'RemoteAppTrustedRdpPublisherThumbprints'
  );
");
        }


        public override void Down()
        {
            Execute.Sql(@"
DELETE FROM [dbo].[ServiceDefaultProperties]
WHERE [PropertyName] = N'RemoteAppTrustedRdpPublisherThumbprints'
  AND [ProviderID] IN (SELECT [ProviderID] FROM [dbo].[Providers] WHERE [GroupID] = 45);
");
        }
    }
}
