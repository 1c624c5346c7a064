/*
 * Gives the UserPeersAdmin and PeersInvitationsAdmin pages their own role permissions by copying
 * every PeerRoleModules row of UserPeers and PeersInvitations under the admin page names.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4292, "12311, Split Peers, Peers Invitations permissions for customer and serveradmin")]
    public class Migration4292 : Migration
    {
        public override void Up()
        {
            // Existing admin rows are deleted first so a rerun does not double them; a role with
            // three UserPeers rows ends with exactly three UserPeersAdmin rows.
            Execute.Sql(@"delete from PeerRoleModules  where Page = 'UserPeersAdmin' or Page = 'PeersInvitationsAdmin' 


INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT PeerRoleId, 'UserPeersAdmin', Control, AccessType
FROM [dbo].[PeerRoleModules]
WHERE Page = 'UserPeers';


INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT PeerRoleId, 'PeersInvitationsAdmin', Control, AccessType
FROM [dbo].[PeerRoleModules]
WHERE Page = 'PeersInvitations';");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
