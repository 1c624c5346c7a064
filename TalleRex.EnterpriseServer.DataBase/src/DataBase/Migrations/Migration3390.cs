/*
 * Moves ownership of every peer role owned by a peer user to that user's OwnerID, so owner 42 with
 * OwnerID 7 becomes 7; roles owned by non-peers are untouched.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3390, "#10968: [Account -> Peer Roles] Flawed Role Ownership Assignment and Inverted Permission Inheritance in Copied Roles by Peers")]
    public class Migration3390 : Migration
    {

        public override void Up()
        {
            Execute.Sql(@"
UPDATE PeerRoles
SET PeerRoles.OwnerUserId = U.OwnerID
FROM PeerRoles
INNER JOIN Users AS U ON U.UserID = PeerRoles.OwnerUserId
WHERE U.IsPeer = 1
GO
");
        }

        public override void Down()
        {
        }
    }
}
