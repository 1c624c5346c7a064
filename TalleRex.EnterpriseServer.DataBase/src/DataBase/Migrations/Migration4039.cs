/*
 * Redefines GetServicesByGroupName so the stored group name is compared after its spaces are
 * removed.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4039, "#11102: Trim GroupName for GetServicesByGroupName")]
    public class Migration4039 : Migration
    {
        public override void Up()
        {
            // REPLACE strips every space from RG.GroupName before the comparison, so a stored
            // 'Virtual Servers' matches @GroupName 'VirtualServers'. For a non-admin actor the
            // WHERE clause is false for every row, so the caller gets an empty result rather than
            // an error.
            Execute.Sql(@"ALTER PROCEDURE [dbo].[GetServicesByGroupName]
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
	REPLACE(RG.GroupName, ' ', '') = @GroupName
	AND @IsAdmin = 1
Order By S.ServiceName
RETURN");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
