/*
 * Deletes DeletedPeers rows whose AccountId belongs to an ExchangeAccounts row whose PeerId
 * matches an existing Users row. The inner joins skip accounts with no such user. A second run
 * finds nothing left to delete.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4597, "[#12962] Clean up DeletedPeers records where ExchangeAccount belongs to an active user")]

    public class Migration4597 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"DELETE dp
FROM [dbo].[DeletedPeers] dp
INNER JOIN [dbo].[ExchangeAccounts] ea ON dp.AccountId = ea.AccountID
INNER JOIN [dbo].[Users] u ON ea.PeerId = u.UserID
WHERE ea.PeerId IS NOT NULL;");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
