using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for the threat history of a group.
    /// </summary>
    public class GetThreatHistoryGroupRequest: GetThreatHistorySiteRequest
    {
        [Required]
        public System.String GroupId {get;set;}
    }
}
