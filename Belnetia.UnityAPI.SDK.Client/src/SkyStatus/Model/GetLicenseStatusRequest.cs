/*
 * Same fields and validation as GetLicenseStatusGSMRequest: KeyCode is [Required], BillingDate is
 * nullable and Continuation is an optional string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetLicenseStatusRequest
    {
        [Required]
        public string KeyCode { get; set; }

        public DateTime? BillingDate { get; set; }

        public string Continuation { get; set; }
    }
}
