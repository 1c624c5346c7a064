using TalleRex.EnterpriseServer.Base.Common;
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    /// <summary>
    /// Represents a user invitation to access user portal.
    /// </summary>
    public class UserInvitation
    {
        /// <summary>
        /// Represents a user invitation object ID.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Represents a user object identifier.
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Information about user
        /// </summary>
        public UserInfoInternal UserInfo { get; set; }
        
        /// <summary>
        /// Invitation unique code
        /// </summary>
        [SecretField]
        public string InviteCode { get; set; }

        /// <summary>
        /// Invitation code created on
        /// </summary>
        public DateTime CreatedCode { get; set; }

        /// <summary>
        /// Invitation expires on
        /// </summary>
        public DateTime ExpiredCode { get; set; }
    }
}
