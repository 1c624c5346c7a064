using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for a signed-in address of the web console of a GSM key.
    /// </summary>
    public class GetGSMSSOTokenRequest
    {
        [Required]
        public System.String GsmKey {get;set;}
    }
}
