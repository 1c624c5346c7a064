/*
 * Endpoint status query with a required KeyCode and optional filters; ReturnedInfo, ModifiedSince
 * and BatchSize are nullable, so they can stay unset rather than carry default values.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetEndpointStatusGSMRequest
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
