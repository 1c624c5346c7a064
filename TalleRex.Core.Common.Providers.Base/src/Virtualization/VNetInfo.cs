/*
 * Records a service ID, creation time, cluster name and IP string beside the network ID;
 * dtCreated, being non-nullable, reads DateTime.MinValue when unset.
 */
using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    [AutoDataContract]
    public class VNetInfo
    {
        /// <summary>
        /// Virtual Network (assigned) ID. 
        /// </summary>
        public string VNetID { get; set; }
        public int ServiceID { get; set; }
        public DateTime dtCreated { get; set; }
        public string clusterName { get; set; }
        public string Ip { get; set; }
    }
}
