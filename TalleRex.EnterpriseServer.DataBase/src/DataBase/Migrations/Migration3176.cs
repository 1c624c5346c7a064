/*
 * Redefines GetProviderByServiceID so it also returns ProviderName, joining the service to its
 * provider.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(3176, "Fix web site HSTS Settings error")]
    public class Migration3176 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // ALTER PROCEDURE requires the procedure to already exist. An unknown ServiceID
            // returns an empty result set.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetProviderByServiceID]
(
	@ServiceID int
)
AS
SELECT
	P.ProviderID,
	P.GroupID,
	P.DisplayName,
	P.EditorControl,
	P.ProviderType,
	P.ProviderName
FROM Services AS S
INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
WHERE
	S.ServiceID = @ServiceID

RETURN
GO");
        }
        public override void Down()
        {
        }
    }
}
