/*
 * A plain data row for a locations-and-IP-addresses report, describing one IP address with its
 * location, network settings, owner names and associated devices. NumberOfDevices is a separate
 * value that nothing here keeps in step with AssociatedDevices.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Code.Servers
{
    public class LocationsIPAddressesReportItem
    {
        public string CustomerName { get; set; }
        public string OrganizationName { get; set; }
        public string LocationName { get; set; }
        public string ExternalIP { get; set; }
        public string InternalIP { get; set; }
        public string DefaultGateway { get; set; }
        public string SubnetMask { get; set; }
        public string Comments { get; set; }
        public bool IsUnallocated { get; set; }
        public bool IsDeviceIP { get; set; }
        public DateTime? LastHeartbeat { get; set; }
        public int NumberOfDevices { get; set; }

        public List<string> AssociatedDevices { get; set; }

        public LocationsIPAddressesReportItem()
        {
            // The list starts empty, not null, so callers can add device names right away.
            AssociatedDevices = new List<string>();
        }
    }
}
