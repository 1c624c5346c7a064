/*
 * Bundles cluster, adapter and network settings as settable properties with no logic. The
 * collection and array members start as null, so callers must create them before adding items, and
 * ServiceID reads zero when unset.
 */
using TalleRex.Core.Common.Attributes;
using System.Collections.ObjectModel;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    [AutoDataContract]
    public class NVParams
    {
        public string clusterName { get; set; }
        public Collection<string> clusterHosts { get; set; }
        public Collection<NetworkAdapter> NVNic { get; set; }
        public Collection<string> PA { get; set; }
        public Collection<string> CA { get; set; }
        public string RDID { get; set; }
        public string VMID { get; set; }
        public string[] MacAddr { get; set; }
        public string VMNet { get; set; }
        public string Metric { get; set; }
        public string Note { get; set; }
        public int ServiceID { get; set; }
        public Collection<int> VlanId { get; set; }
    }
}
