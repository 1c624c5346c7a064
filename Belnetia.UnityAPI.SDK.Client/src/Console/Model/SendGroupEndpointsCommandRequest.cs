using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Sends a command to every endpoint of a group.
    /// </summary>
    public class SendGroupEndpointsCommandRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        [Required]
        public System.String GroupId {get;set;}

        [Required]
        public System.String Command {get;set;}
    }
}
