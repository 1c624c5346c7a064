/*
 * Describes one endpoint record: identity (MasterKC, KC, MachineID, HostName), network and client
 * details, sighting timestamps and counts, and visibility and activation state. Grouped detail
 * lives in nested objects.
 */
using System;
using System.Net;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class EndpointInfo
    {
        public string MasterKC { get; set; }
        public string KC { get; set; }
        public string MachineID { get; set; }
        public DateTime? LastChanged { get; set; }
        public string HostName { get; set; }
        public string IPAddress { get; set; }
        public string ClientVersion { get; set; }
        public string OS { get; set; }
        public DateTime? FirstSeen { get; set; }
        public DateTime? LastSeen { get; set; }
        public int TimesSeen { get; set; }
        public bool Hidden { get; set; }
        public bool Deactivated { get; set; }
        public DateTime? ActivationStatusTime { get; set; }
        /// <summary>
        /// The nested sections are reference types and stay null unless populated, so check each
        /// one before dereferencing it.
        /// </summary>
        public BasicInfo BasicInfo { get; set; }
        public ExtendedInfo ExtendedInfo { get; set; }
        public TimesAndStats TimesAndStats { get; set; }
        public Scheduling Scheduling { get; set; }
        public EnabledFeatures EnabledFeatures { get; set; }
        public SystemAnalyzer SystemAnalyzer { get; set; }
        public OSAndVersion OSAndVersions { get; set; }


    }
}
