using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// One page of a device's local users; Count counts the filtered rows of every page.
    /// </summary>
    public class DeviceLocalUsersPaged
    {
        public int Count { get; set; }

        public List<DeviceLocalUser> Items { get; set; } = new List<DeviceLocalUser>();
    }
}
