/*
 * Names one mapping by three [Required] strings: GsmKey, SiteId and MappingId. Validation rejects
 * any of them when it is null, empty or whitespace.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class DeleteDNSPPolicyMappingRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        [Required]
        public System.String MappingId {get;set;}
        
    }
}
