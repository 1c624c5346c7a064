/*
 * Record of an invite code issued to a user, with creation and expiry times and email, phone and
 * customer name fields.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    public class PeerInvitation
    {
        public int Id { get; set; }
        public int UserId { get; set; }

        public string UserName { get; set; }
        public String InviteCode { get; set; }
        public DateTime CreatedCode { get; set; }
        public DateTime ExpiredCode { get; set; }
        public String Email { get; set; }
        public string PrimaryPhone { get; set; }
        public string CustomerName { get; set; }
    }
}
