/*
 * Recreates the stored procedure GetLocationIPAddressByAddress, which finds an address by its
 * external IP and returns at most one row with its location link, location name and address
 * details.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2195, "#1549: Fix GetLocationIPAddressByAddress")]
    public class Migration2195 : Migration
    {

        /// <summary>
        /// The existence check and drop let the script run whether or not the procedure already
        /// exists. Because of the inner joins, an address with no location link returns no row.
        /// </summary>
        public override void Up()
        {
            // Fix GetLocationIPAddressByAddress
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddressByAddress')
	DROP PROCEDURE [dbo].[GetLocationIPAddressByAddress]
GO
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetLocationIPAddressByAddress]
(
	@IPAddress varchar(24)
)
AS
BEGIN
	
    SELECT TOP 1
		LA.LocationAddressID,
		LA.AddressID,
		LA.LocationId,
        OL.LocationName,
		IP.ExternalIP,
		IP.InternalIP,
		IP.SubnetMask,
		IP.DefaultGateway,
		IP.Comments
	FROM dbo.LocationIPAddresses AS LA
	INNER JOIN dbo.IPAddresses AS IP ON LA.AddressID = IP.AddressID
	INNER JOIN dbo.OrganizationLocations AS OL ON LA.LocationId = OL.ID
	WHERE IP.ExternalIP = @IPAddress
END
GO");
        }
        public override void Down()
        {
        }
    }
}
