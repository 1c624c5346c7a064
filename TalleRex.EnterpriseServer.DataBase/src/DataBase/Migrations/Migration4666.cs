/*
 * Sets the StatisticsURL template for provider 162, built from the [MatomoUrl] and
 * [viewer_token_auth] placeholders. The default is always overwritten, but existing services
 * change only when their URL still has the old form.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4666, "Update Matomo StatisticsURL default to use LoginTokenAuth logme action")]
    public class Migration4666 : Migration
    {
        public override void Up()
        {
            // The default UPDATE has no value filter, so whatever default was stored is replaced.
            // The service UPDATE needs the value to match N'%module=CoreHome%token_auth=%'. For
            // example, '[MatomoUrl]/index.php?module=CoreHome&token_auth=abc' matches and is
            // rewritten. A URL without module=CoreHome, or with token_auth= placed before it, does
            // not match and is kept.
            Execute.Sql(@"
-- Update the default StatisticsURL for the Matomo provider.
-- The previous value used module=CoreHome with token_auth as a query parameter, which
-- only authenticates API requests and does not create a browser login session.
-- The correct approach is module=LoginTokenAuth&action=logme, which creates a proper
-- session via the Matomo LoginTokenAuth plugin (must be installed on the Matomo server).
UPDATE [dbo].[ServiceDefaultProperties]
SET    [PropertyValue] = N'[MatomoUrl]/index.php?module=LoginTokenAuth&action=logme&token_auth=[viewer_token_auth]'
WHERE  [ProviderID]   = 162
  AND  [PropertyName] = N'StatisticsURL'
GO

-- Update any already-configured Matomo services that still have the old CoreHome URL format.
-- Only updates values that match the old pattern; custom URLs are left unchanged.
UPDATE sp
SET    sp.[PropertyValue] = N'[MatomoUrl]/index.php?module=LoginTokenAuth&action=logme&token_auth=[viewer_token_auth]'
FROM   [dbo].[ServiceProperties] sp
INNER JOIN [dbo].[Services] s ON s.ServiceID = sp.ServiceID
WHERE  s.ProviderID    = 162
  AND  sp.PropertyName = N'StatisticsURL'
  AND  sp.[PropertyValue] LIKE N'%module=CoreHome%token_auth=%'
GO

");
        }

        public override void Down()
        {
        }
    }
}
