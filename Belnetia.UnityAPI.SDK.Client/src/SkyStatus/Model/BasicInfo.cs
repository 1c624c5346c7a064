/*
 * Plain container for an endpoint's summary state (refresh time, managed flag, identifiers, threat
 * count and health flags), reached through EndpointInfo.BasicInfo.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class BasicInfo
    {
        /// <summary>
        /// Nullable, so a missing refresh time reads as null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? StatusRefreshTime { get; set; }
        public bool Managed { get; set; }

        public string SKU { get; set; }
        public int PartnerNumber { get; set; }
        public string Version { get; set; }
        public int ActiveThreats { get; set; }
        public string DeviceType { get; set; }

        public bool AttentionRequired { get; set; }
        public bool Infected { get; set; }
    }
}
