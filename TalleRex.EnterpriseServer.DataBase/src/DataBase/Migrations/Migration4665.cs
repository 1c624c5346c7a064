/*
 * Replaces numeric TimeZoneId values with N'UTC' for provider 162, first in its default settings
 * and then in services already on that provider.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4665, "Update Matomo TimeZoneId default from numeric index to IANA timezone string")]
    public class Migration4665 : Migration
    {
        public override void Up()
        {
            // ISNUMERIC limits both updates to values such as '5' or '-3', for which it returns 1.
            // A string such as 'Europe/Berlin' returns 0 and is kept, so running this again
            // changes nothing.
            Execute.Sql(@"
-- Update the default TimeZoneId for the Matomo provider to a valid IANA timezone string
UPDATE [dbo].[ServiceDefaultProperties]
SET    [PropertyValue] = N'UTC'
WHERE  [ProviderID]    = 162
  AND  [PropertyName]  = N'TimeZoneId'
  AND  ISNUMERIC([PropertyValue]) = 1
GO

-- Update any already-configured Matomo services that still have a numeric timezone value
UPDATE sp
SET    sp.[PropertyValue] = N'UTC'
FROM   [dbo].[ServiceProperties] sp
INNER JOIN [dbo].[Services] s ON s.ServiceID = sp.ServiceID
WHERE  s.ProviderID   = 162
  AND  sp.PropertyName = N'TimeZoneId'
  AND  ISNUMERIC(sp.[PropertyValue]) = 1
GO
");
        }

        public override void Down()
        {
        }
    }
}
