/*
 * Redefines DeleteEmailSecurityRoute to remove a route's EmailRouteConnectors rows before the
 * EmailSecurityRoute row, inside one transaction. Both deletions commit together. ALTER needs the
 * procedure to already exist.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4598, "#13687: [Email Routes] Email Route Cannot Be Deleted Because EmailRouteConnectors Are Not Detached Properly")]

    public class Migration4598 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[DeleteEmailSecurityRoute]
(
	@ID INT
)
AS

BEGIN TRANSACTION;

DELETE FROM EmailRouteConnectors
WHERE EmailRouteId = @ID

DELETE FROM EmailSecurityRoute
WHERE ID = @ID

COMMIT;
GO
");
        }
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
