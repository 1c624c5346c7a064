/*
 * License status query with a [Required] KeyCode, an optional nullable BillingDate and a
 * Continuation string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetLicenseStatusGSMRequest
    {
        [Required]
        public string KeyCode { get; set; }

        public DateTime? BillingDate { get; set; }

        public string Continuation { get; set; }
    }
}
