using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Maps a DNS protection policy to a value of a type.
    /// </summary>
    public class CreateDNSPPolicyMappingRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        [Required]
        public System.String Type {get;set;}

        [Required]
        public System.String Value {get;set;}

        [Required]
        public System.String DNSPolicyId {get;set;}
    }
}
