using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Applies a policy to endpoints (a comma-separated list of endpoint ids).
    /// </summary>
    public class SetPolicyEndpointsRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        [Required]
        public System.String PolicyId {get;set;}

        [Required]
        public System.String EndpointsList {get;set;}
    }
}
