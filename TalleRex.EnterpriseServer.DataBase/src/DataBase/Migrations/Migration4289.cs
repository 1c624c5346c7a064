/*
 * Recreates GetLocationByIPAddress so it takes an organization item id with the address and
 * returns the LocationId of each package address whose external IP matches and whose location
 * belongs to that organization.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4289, "12306, [Devices] Make IP Addresses to be Customer-independent")]
    public class Migration4289 : Migration
    {
        public override void Up()
        {
            // The inner joins to Packages and Users keep only addresses whose package has an
            // owning user, and several matches give several rows. ANSI_NULLS and QUOTED_IDENTIFIER
            // are set first because SQL Server stores them with the procedure.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationByIPAddress')
	DROP PROCEDURE [dbo].[GetLocationByIPAddress]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetLocationByIPAddress]
(
	@IPAddress varchar(50),
    @OrgItemId INT
)
AS
BEGIN
	SELECT
		PA.LocationId
	FROM dbo.PackageIPAddresses AS PA
	INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
	INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
	INNER JOIN dbo.Users U ON U.UserID = P.UserID
	INNER JOIN dbo.OrganizationLocations AS L ON PA.LocationId = L.ID
	WHERE IP.ExternalIP = @IPAddress AND L.ItemID = @OrgItemId
END
GO");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
