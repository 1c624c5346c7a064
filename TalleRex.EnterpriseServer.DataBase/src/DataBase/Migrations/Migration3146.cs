/*
 * Redefines a stored procedure that returns one server's services whose provider belongs to the
 * named resource group, with provider and group names. Rows come back only when
 * dbo.CheckIsUserAdmin yields 1 for @ActorID; any other result, NULL included, makes the WHERE
 * false for every row, so the result is empty rather than an error.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3146, "#3713: Server Core - OS Windows Provider")]
    public class Migration3146 : Migration
    {
        public override void Up()
        {
            this.Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetServicesByServerIDGroupName]
(
	@ActorID int,
	@ServerID int,
	@GroupName nvarchar(50)
)
AS


DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

SELECT
	S.ServiceID,
	S.ProviderID,
	S.ServerID,
	S.ServiceName,
	S.Comments,
	S.ServiceQuotaValue,
	RG.GroupName,
	PROV.DisplayName AS ProviderName
FROM Services AS S
INNER JOIN Providers AS PROV ON S.ProviderID = PROV.ProviderID
INNER JOIN ResourceGroups AS RG ON PROV.GroupID = RG.GroupID
WHERE
	S.ServerID = @ServerID AND RG.GroupName = @GroupName
	AND @IsAdmin = 1
ORDER BY RG.GroupOrder

RETURN
");
        }
        public override void Down()
        {
        }
    }
}
