using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A local group of a device's Windows, as its agent reports LocalUsersInfo_Group.
    /// </summary>
    public class DeviceLocalGroup
    {
        public Guid Id { get; set; }
        public int DeviceId { get; set; }
        public DateTime LastUpdate { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Domain { get; set; }
        public DateTime? InstallDate { get; set; }
        public string Name { get; set; }
        public string SID { get; set; }
        public string Status { get; set; }
    }
}
