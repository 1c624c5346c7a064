/*
 * Deletes every DeletedPeers row whose PeerId matches an existing Users.UserID. This clears
 * deleted-peer markers for users that still have a user record.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4584, "[#12962] Clean up stale DeletedPeers records for existing users")]
    public class Migration4584 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"DELETE dp
FROM [dbo].[DeletedPeers] dp
INNER JOIN [dbo].[Users] u ON dp.PeerId = u.UserID
WHERE u.UserID IS NOT NULL;");
        }

        public override void Down()
        {
        }
    }
}
