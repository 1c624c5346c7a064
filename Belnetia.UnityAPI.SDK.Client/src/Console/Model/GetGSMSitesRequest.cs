using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for the sites of a GSM key.
    /// </summary>
    public class GetGSMSitesRequest
    {
        [Required]
        public System.String GsmKey {get;set;}
    }
}
