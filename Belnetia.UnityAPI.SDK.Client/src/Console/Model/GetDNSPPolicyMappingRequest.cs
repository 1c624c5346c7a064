/*
 * Names one mapping by the [Required] GsmKey, SiteId and MappingId. This is the same shape as
 * DeleteDNSPPolicyMappingRequest.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetDNSPPolicyMappingRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        [Required]
        public System.String MappingId {get;set;}
        
    }
}
