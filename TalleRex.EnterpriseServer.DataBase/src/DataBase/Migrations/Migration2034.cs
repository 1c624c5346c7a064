/*
 * Replaces GetServers so that its second result set, the services list, also carries each
 * service's ProviderName taken from Providers.
 */
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2034, "Update GetServices SP - added provider name")]
    public class Migration2034 : Migration
    {
        public override void Up()
        {
            // Both result sets filter on @IsAdmin = 1, so a non-admin actor gets two empty sets
            // with the same columns rather than an error. Services reach ResourceGroups through
            // inner joins, so a service without a matching provider or group is left out, and the
            // rest sort by GroupOrder.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetServers')
DROP PROCEDURE GetServers
GO
CREATE PROCEDURE [dbo].[GetServers]
(
	@ActorID int
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

SELECT
	S.ServerID,
	S.ServerName,
	S.ServerUrl,
	(SELECT COUNT(SRV.ServiceID) FROM Services AS SRV WHERE S.ServerID = SRV.ServerID) AS ServicesNumber,
	S.Comments,
	PrimaryGroupID,
	S.ADEnabled
FROM Servers AS S
WHERE VirtualServer = 0
AND @IsAdmin = 1
ORDER BY S.ServerName

-- services
SELECT
	S.ServiceID,
	S.ServerID,
	S.ProviderID,
	S.ServiceName,
	S.Comments,
	P.ProviderName
FROM Services AS S
INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
INNER JOIN ResourceGroups AS RG ON P.GroupID = RG.GroupID
WHERE @IsAdmin = 1
ORDER BY RG.GroupOrder

RETURN
GO
 ");
        }

        public override void Down()
        {
        }
    }
}
