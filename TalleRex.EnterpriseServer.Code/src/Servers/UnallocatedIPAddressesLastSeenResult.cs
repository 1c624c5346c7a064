/*
 * Holds a success flag, a flag for an empty device list and a set of associated external IP
 * strings that ignores letter case when spotting duplicates.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Servers
{
    public class UnallocatedIPAddressesLastSeenResult
    {
        public bool Succeeded { get; set; }
        public bool DeviceListEmpty { get; set; }
        public ISet<string> AssociatedExternalIPs { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }
}
