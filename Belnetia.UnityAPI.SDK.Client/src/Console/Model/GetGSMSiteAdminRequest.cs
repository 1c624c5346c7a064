/*
 * Names one site admin by three [Required] strings: GsmKey, SiteId and UserId. If any of them is
 * null, empty or whitespace, validation fails.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetGSMSiteAdminRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        [Required]
        public System.String UserId {get;set;}
        
    }
}
