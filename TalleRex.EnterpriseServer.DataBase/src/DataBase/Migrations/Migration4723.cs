/*
 * Gives the IIS 10 provider (ID 108 or name IIS100) default HSTS settings in
 * ServiceDefaultProperties: a max age of 31536000 seconds, and True for HSTSPreload and
 * HSTSRedirectHttpToHttps. One SQL batch first collects the matching provider IDs into a table
 * variable. For each setting it then updates rows that are NULL, blank or off, and inserts the
 * rows that are missing. Once all three values are set, running it again changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4723, "Default IIS 10 (IIS100) HSTS MaxAge/Preload/Redirect settings")]
    public class Migration4723 : Migration
    {
        public override void Up()
        {
            // Values are trimmed before the comparison, so ' 0 ' counts as 0 and is replaced,
            // while a custom age such as 86400 is kept. UPPER makes 'false' and 'False' match
            // alike. The inserts follow the updates and skip any provider that already has a row
            // under that name.
            Execute.Sql(@"
DECLARE @IisProviders TABLE
(
	ProviderID INT NOT NULL PRIMARY KEY
);

-- IIS 10.0 only (install_db: ProviderID 108, ProviderName IIS100)
INSERT @IisProviders (ProviderID)
SELECT p.ProviderID
FROM [dbo].[Providers] p
WHERE p.ProviderID = 108
   OR p.ProviderName = N'IIS100';

-- HSTS MaxAge: default to 1 year (31536000 seconds) when missing or 0/blank
UPDATE sdp
SET sdp.PropertyValue = N'31536000'
FROM [dbo].[ServiceDefaultProperties] sdp
INNER JOIN @IisProviders ip
	ON ip.ProviderID = sdp.ProviderID
WHERE sdp.PropertyName = N'HSTSMaxAge'
  AND (sdp.PropertyValue IS NULL OR LTRIM(RTRIM(sdp.PropertyValue)) = N'' OR LTRIM(RTRIM(sdp.PropertyValue)) = N'0');

INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue])
SELECT ip.ProviderID, N'HSTSMaxAge', N'31536000'
FROM @IisProviders ip
WHERE NOT EXISTS
(
	SELECT NULL
	FROM [dbo].[ServiceDefaultProperties] sdp
	WHERE sdp.ProviderID = ip.ProviderID
	  AND sdp.PropertyName = N'HSTSMaxAge'
);

-- HSTS Preload + Redirect: default to True when missing or false/0/blank
UPDATE sdp
SET sdp.PropertyValue = N'True'
FROM [dbo].[ServiceDefaultProperties] sdp
INNER JOIN @IisProviders ip
	ON ip.ProviderID = sdp.ProviderID
WHERE sdp.PropertyName IN (N'HSTSPreload', N'HSTSRedirectHttpToHttps')
  AND (
		sdp.PropertyValue IS NULL
		OR LTRIM(RTRIM(sdp.PropertyValue)) = N''
		OR UPPER(LTRIM(RTRIM(sdp.PropertyValue))) IN (N'FALSE', N'0')
	  );

INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue])
SELECT ip.ProviderID, x.PropertyName, N'True'
FROM @IisProviders ip
CROSS JOIN (VALUES (N'HSTSPreload'), (N'HSTSRedirectHttpToHttps')) x(PropertyName)
WHERE NOT EXISTS
(
	SELECT NULL
	FROM [dbo].[ServiceDefaultProperties] sdp
	WHERE sdp.ProviderID = ip.ProviderID
	  AND sdp.PropertyName = x.PropertyName
);
");
        }

        public override void Down()
        {
        }
    }
}
