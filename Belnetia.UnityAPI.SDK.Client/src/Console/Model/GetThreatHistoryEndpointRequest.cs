using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for the threat history of an endpoint.
    /// </summary>
    public class GetThreatHistoryEndpointRequest: GetThreatHistorySiteRequest
    {
        [Required]
        public System.String EndpointId {get;set;}
    }
}
