/*
 * One page of users awaiting approval, with a separate integer count.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    [Serializable]
    public class UserForApprovingPaged
    {
        public UserInfoForApproving[] Items { get; set; }
        public int Count { get; set; }
    }
}
