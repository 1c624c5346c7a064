using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Endpoints to deactivate or reactivate, as a comma-separated list of endpoint ids.
    /// </summary>
    public class ReOrDeactivateEndpointsRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        public System.String EndpointsList {get;set;}
    }
}
