using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for one endpoint of a site.
    /// </summary>
    public class GetGSMSiteEndpointRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        [Required]
        public System.String EndpointId {get;set;}
    }
}
