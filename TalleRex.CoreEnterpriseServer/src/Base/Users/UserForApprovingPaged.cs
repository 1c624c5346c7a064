/*
 * Serializable page of UserInfoForApproving items plus a separately set Count.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    [Serializable]
    public class UserForApprovingPaged
    {
        public UserInfoForApproving[] Items { get; set; }
        public int Count { get; set; }
    }
}
