/*
 * Links one user, by its ID, to one service PAM shadow group ID.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    [Serializable]
    public class UserPAMShadowGroup
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int ServicePAMShadowGroupId { get; set; }
    }
}
