using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Moves endpoints (a comma-separated list of endpoint ids) into a group.
    /// </summary>
    public class SetGroupEndpointsRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        [Required]
        public System.String GroupId {get;set;}

        [Required]
        public System.String EndpointsList {get;set;}
    }
}
