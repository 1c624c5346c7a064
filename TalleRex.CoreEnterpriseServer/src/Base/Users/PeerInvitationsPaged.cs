/*
 * One page of invitations, with Count set independently of the array's length.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    public class PeerInvitationsPaged
    {
        public PeerInvitation[] Items { get; set; }
        public int Count { get; set; }
    }
}
