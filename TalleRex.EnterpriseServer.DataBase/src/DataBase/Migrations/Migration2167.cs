/*
 * Redefines GetServicesByGroupName so the services of a resource group come back sorted by service
 * name. Each row has a FullServiceName such as 'Web on Host1', built from the service and server
 * names.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2167, "#1292 Cloud Folders - Order A-Z")]
    public class Migration2167 : Migration
    {
        public override void Up()
        {
            // The admin check sits in the WHERE clause, so a non-admin actor gets an empty result
            // set rather than an error.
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
