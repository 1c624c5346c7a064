/*
 * Redefines GetVirtualServices so that its second result set, the services bound to a virtual
 * server, reports each service's ServerID next to its server name.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4198, "#11505: GetVirtualServices - Add ServerId as output value")]
    public class Migration4198 : Migration
    {
        public override void Up()
        {
            // Both result sets are gated by @IsAdmin = 1 in their WHERE clauses rather than by an
            // early exit, so a non-admin actor gets both result sets back with zero rows instead
            // of an error. Groups come from ResourceGroups with ShowGroup = 1, ordered by
            // GroupOrder. The left join to VirtualGroups for @ServerID keeps groups that have no
            // virtual group row, and ISNULL then supplies 1, 1 and 0 for the three flags. In the
            // services set, S.ServerID is read from Services and matches SRV, while the filter
            // uses VS.ServerID.
            Execute.Sql(@"
                    ALTER PROCEDURE [dbo].[GetVirtualServices]
                    (
	                    @ActorID int,
	                    @ServerID int
                    )
                    AS

                    -- check rights
                    DECLARE @IsAdmin bit
                    SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

                    -- virtual groups
                    SELECT
	                    VRG.VirtualGroupID,
	                    RG.GroupID,
	                    RG.GroupName,
	                    ISNULL(VRG.DistributionType, 1) AS DistributionType,
	                    ISNULL(VRG.BindDistributionToPrimary, 1) AS BindDistributionToPrimary,
	                    ISNULL(VRG.IsClusterGroup, 0) AS IsClusterGroup
                    FROM ResourceGroups AS RG
                    LEFT OUTER JOIN VirtualGroups AS VRG ON RG.GroupID = VRG.GroupID AND VRG.ServerID = @ServerID
                    WHERE
	                    @IsAdmin = 1 AND (ShowGroup = 1)
                    ORDER BY RG.GroupOrder

                    -- services
                    SELECT
	                    VS.ServiceID,
	                    S.ServiceName,
	                    S.Comments,
	                    S.ServerID,
	                    P.GroupID,
	                    P.DisplayName,
	                    SRV.ServerName
                    FROM VirtualServices AS VS
                    INNER JOIN Services AS S ON VS.ServiceID = S.ServiceID
                    INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
                    INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
                    WHERE
	                    VS.ServerID = @ServerID
	                    AND @IsAdmin = 1

                    RETURN
                    GO
                    ");
        }

        public override void Down()
        {
        }
    }
}
