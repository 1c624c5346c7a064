using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Sends a command to endpoints (a comma-separated list of endpoint ids).
    /// </summary>
    public class SendEndpointCommandRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        [Required]
        public System.String EndpointsList {get;set;}

        [Required]
        public System.String Command {get;set;}
    }
}
