/*
 * Sets the UsersHome default of every group-1 provider whose name starts with Windows to
 * %SYSTEMDRIVE%\HostingSpaces. It overwrites any other value and inserts the row where none
 * exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4728, "Default Windows Hosting Spaces folder to %SYSTEMDRIVE%\\HostingSpaces")]
    public class Migration4728 : Migration
    {
        public override void Up()
        {
            // ISNULL makes NULL values count as different and be updated. A comparison such as
            // NULL <> 'x' is never true in SQL, so without it those rows would be skipped.
            Execute.Sql(@"
DECLARE @WindowsProviders TABLE
(
	ProviderID INT NOT NULL PRIMARY KEY
);

INSERT @WindowsProviders (ProviderID)
SELECT p.ProviderID
FROM [dbo].[Providers] p
WHERE p.GroupID = 1
  AND p.ProviderName LIKE N'Windows%';

UPDATE sdp
SET sdp.PropertyValue = N'%SYSTEMDRIVE%\HostingSpaces'
FROM [dbo].[ServiceDefaultProperties] sdp
INNER JOIN @WindowsProviders wp
	ON wp.ProviderID = sdp.ProviderID
WHERE sdp.PropertyName = N'UsersHome'
  AND ISNULL(sdp.PropertyValue, N'') <> N'%SYSTEMDRIVE%\HostingSpaces';

INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue])
SELECT wp.ProviderID, N'UsersHome', N'%SYSTEMDRIVE%\HostingSpaces'
FROM @WindowsProviders wp
WHERE NOT EXISTS
(
	SELECT NULL
	FROM [dbo].[ServiceDefaultProperties] sdp
	WHERE sdp.ProviderID = wp.ProviderID
	  AND sdp.PropertyName = N'UsersHome'
);
");
        }

        public override void Down()
        {
        }
    }
}
