/*
 * Names one group by three [Required] strings: GsmKey, then SiteId, then GroupId. If any of them
 * is null, empty or whitespace, DataAnnotations validation fails.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class DeactivateGroupEndpointsRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        [Required]
        public System.String GroupId {get;set;}
        
    }
}
