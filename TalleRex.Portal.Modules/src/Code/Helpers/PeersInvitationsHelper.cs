using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.Portal.Code.Helpers
{
    public class PeersInvitationsHelper
    {
        private PeerInvitation[] _peersInvitationses;
        private PeerInvitationsPaged _peerInvitationsPaged;
        /// <summary>
        /// The filter becomes a prefix match by appending "%", and a maximumRows of 0 means no
        /// limit.
        /// </summary>
        public PeerInvitation[] GetPeersInvitationsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int maximumRows, int startRowIndex)
        {
            if (!string.IsNullOrEmpty(filterValue))
            {
                filterValue += "%";
            }

            if (maximumRows == 0)
            {
                maximumRows = int.MaxValue;
            }

            _peerInvitationsPaged = ES.Services.Users.GetPeersInvitationsPaged(userId, filterColumn, filterValue, sortColumn, startRowIndex,
                maximumRows);

            // The returned items are already paged by the server; the count method relies on
            // this call having run first on the same instance.
            return _peerInvitationsPaged.Items.Take(maximumRows).ToArray();
        }

        public int GetPeersInvitationsPagedCount()
        {
            return _peerInvitationsPaged.Count;
        }
    }
}
