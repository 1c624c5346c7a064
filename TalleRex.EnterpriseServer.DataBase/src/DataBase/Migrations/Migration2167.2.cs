/*
 * Changes GetServicesByGroupName to return its services sorted by ServiceName, with each service's
 * server and provider joined in.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
  [Migration(2167, "#1292 Cloud Folders - Order A-Z")]
  public class Migration2167 : Migration
  {
    public override void Up() {
        // The AND @IsAdmin = 1 condition means a non-admin actor gets an empty result.
        // FullServiceName reads as "ServiceName on ServerName".
        Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetServicesByGroupName]
(
	@ActorID int,
	@GroupName nvarchar(100)
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

SELECT
	S.ServiceID,
	S.ServiceName,
	S.ServerID,
	S.ServiceQuotaValue,
	SRV.ServerName,
	S.ProviderID,
    PROV.ProviderName,
	S.ServiceName + ' on ' + SRV.ServerName AS FullServiceName
FROM Services AS S
INNER JOIN Providers AS PROV ON S.ProviderID = PROV.ProviderID
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
INNER JOIN ResourceGroups AS RG ON PROV.GroupID = RG.GroupID
WHERE
	RG.GroupName = @GroupName
	AND @IsAdmin = 1
Order By S.ServiceName
RETURN
");
    }

    public override void Down()
    {
    }
  }
}
