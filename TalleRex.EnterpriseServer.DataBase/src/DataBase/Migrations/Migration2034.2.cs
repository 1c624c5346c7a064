/*
 * Redefines GetServers to return two result sets: first the physical servers, then the services
 * with their provider names. Both sets come back empty unless the actor is an administrator.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2034, "Update GetServices SP - added provider name")]
    public class Migration2034 : Migration
    {
        public override void Up()
        {
            // The @IsAdmin value from dbo.CheckIsUserAdmin gates both SELECTs through WHERE
            // @IsAdmin = 1, so non-admins get correctly shaped empty sets rather than an error.
            // The first set leaves out virtual servers and counts each server's services with a
            // correlated subquery. The second set inner-joins Providers and ResourceGroups, so a
            // service with no matching provider or group row is dropped; it is sorted by
            // GroupOrder.
            Execute.Sql("IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetServers')\n" +
				"DROP PROCEDURE GetServers\n" +
				"GO\n" +
				"CREATE PROCEDURE [dbo].[GetServers]\n" +
				"(\n" +
				"	@ActorID int\n" +
				")\n" +
				"AS\n" +
				"-- check rights\n" +
				"DECLARE @IsAdmin bit\n" +
				"SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)\n\n" +
				"SELECT\n" +
				"	S.ServerID,\n" +
				"	S.ServerName,\n" +
				"	S.ServerUrl,\n" +
				"	(SELECT COUNT(SRV.ServiceID) FROM Services AS SRV WHERE S.ServerID = SRV.ServerID) AS ServicesNumber,\n" +
				"	S.Comments,\n" +
				"	PrimaryGroupID,\n" +
				"	S.ADEnabled\n" +
				"FROM Servers AS S\n" +
				"WHERE VirtualServer = 0\n" +
				"AND @IsAdmin = 1\n" +
				"ORDER BY S.ServerName\n\n" +
				"-- services\n" +
				"SELECT\n" +
				"	S.ServiceID,\n" +
				"	S.ServerID,\n" +
				"	S.ProviderID,\n" +
				"	S.ServiceName,\n" +
				"	S.Comments,\n" +
				"	P.ProviderName\n" +
				"FROM Services AS S\n" +
				"INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID\n" +
				"INNER JOIN ResourceGroups AS RG ON P.GroupID = RG.GroupID\n" +
				"WHERE @IsAdmin = 1\n" +
				"ORDER BY RG.GroupOrder\n\n" +
				"RETURN\n" +
				"GO\n ");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
