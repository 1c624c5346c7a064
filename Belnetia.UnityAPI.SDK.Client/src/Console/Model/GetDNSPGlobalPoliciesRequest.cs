/*
 * Carries only GsmKey, which is [Required] and must not be null, empty or whitespace.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetDNSPGlobalPoliciesRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
    }
}
