using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Applies a policy to every endpoint of a group.
    /// </summary>
    public class SetPolicyGroupEndpointsRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        [Required]
        public System.String GroupId {get;set;}

        [Required]
        public System.String PolicyId {get;set;}
    }
}
