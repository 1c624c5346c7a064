using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for one site.
    /// </summary>
    public class GetGSMSiteRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}
    }
}
