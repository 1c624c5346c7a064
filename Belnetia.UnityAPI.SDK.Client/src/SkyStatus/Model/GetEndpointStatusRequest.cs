/*
 * Same properties as GetEndpointStatusGSMRequest: KeyCode is [Required], the rest are optional,
 * and nullable types keep unset values distinct from zero or default.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetEndpointStatusRequest
    {
        [Required]
        public string KeyCode { get; set; }
    
        public string MachineId { get; set; }

        public ReturnedInfo? ReturnedInfo { get; set; }

        public DateTime? ModifiedSince { get; set; }

        public int? BatchSize { get; set; }

        public string Continuation { get; set; }
    }
}
