/*
 * Names one policy by the two [Required] strings GsmKey and DNSPolicyId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetDNSPGlobalPolicyRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String DNSPolicyId {get;set;}
        
    }
}
