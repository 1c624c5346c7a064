/*
 * Invitation record for a peer: the issuing user, an invite code marked with the SecretField
 * attribute, creation and expiry times, plus an email, a primary phone and a customer name.
 */
using System;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class PeerInvitation
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        [SecretField]
        public string InviteCode { get; set; }
        public DateTime CreatedCode { get; set; }
        public DateTime ExpiredCode { get; set; }
        public string Email { get; set; }
        public string PrimaryPhone { get; set; }
        public string CustomerName { get; set; }
    }
}
