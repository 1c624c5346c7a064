using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A device's local user as a member of one of its local groups, as the agent reports it (a row of
    /// DeviceLocalUserMemberOf).
    /// </summary>
    public class DeviceLocalUserMemberOf
    {
        public Guid Id { get; set; }
        public int DeviceId { get; set; }
        public string UserSID { get; set; }
        public string UserName { get; set; }
        public string GroupSID { get; set; }
        public string GroupName { get; set; }
        public DateTime LastUpdate { get; set; }
    }
}
