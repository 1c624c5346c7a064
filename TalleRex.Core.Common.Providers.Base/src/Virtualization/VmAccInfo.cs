/*
 * Ties a VM's name and ID to a user ID, a VNetID, an address string, a cluster host and a switch
 * name; unset dtCreated reads DateTime.MinValue.
 */
using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    [AutoDataContract]
    public class VmAccInfo
    {
        public string VmName { get; set; }
        public string VMID { get; set; }
        public int UserID { get; set; }
        public string VNetID { get; set; }
        public string Note { get; set; }
        public DateTime dtCreated { get; set; }
        public string prvIpAddr { get; set; }
        public string clusterHost { get; set; }
        public string switchName { get; set; }
    }
}
