/*
 * Names one mapping by the [Required] GsmKey, SiteId and MappingId, and carries the fields that
 * can be edited.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class EditDNSPPolicyMappingRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        [Required]
        public System.String MappingId {get;set;}
        
        /// <summary>
        /// Type, Value and DNSPolicyId carry no [Required], so any of them may be left null.
        /// </summary>
        public System.String Type {get;set;}
        
        public System.String Value {get;set;}
        
        public System.String DNSPolicyId {get;set;}
        
    }
}
