/*
 * Serializable record of an external IP address, its address id string and an IPAddressDdlType
 * value.
 */
using System;

namespace TalleRex.Portal.Code.Models
{
    [Serializable]
    public class IPAddressDdlModel
    {
        public string ExternalIp { get; set; }
        public string AddressId { get; set; }
        public IPAddressDdlType Type { get; set; }
    }
}
