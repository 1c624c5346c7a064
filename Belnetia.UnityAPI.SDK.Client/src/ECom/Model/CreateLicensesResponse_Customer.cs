using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
    /// <summary>
    /// The customer of a created order.
    /// </summary>
    public class CreateLicensesResponse_Customer
    {
        public string ExternalAccountId { get; set; }

        public string CompanyName { get; set; }

        public string Email { get; set; }

        public string Country { get; set; }
    }
}
