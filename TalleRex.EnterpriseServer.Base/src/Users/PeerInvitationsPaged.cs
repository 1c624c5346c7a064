/*
 * One page of peer invitations, given as an array plus an integer count.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class PeerInvitationsPaged
    {
        public PeerInvitation[] Items { get; set; }
        public int Count { get; set; }
    }
}
