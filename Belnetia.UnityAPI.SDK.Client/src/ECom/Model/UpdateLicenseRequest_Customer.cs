using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
    /// <summary>
    /// The customer a license update is for.
    /// </summary>
    public class UpdateLicenseRequest_Customer
    {
        public string ExternalAccountId { get; set; }

        public string CompanyName { get; set; }

        public string Email { get; set; }

        public string Country { get; set; }
    }
}
