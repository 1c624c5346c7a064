/*
 * Names one site by GsmKey and SiteId, both of them [Required].
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetDNSPPolicyMappingsRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
    }
}
