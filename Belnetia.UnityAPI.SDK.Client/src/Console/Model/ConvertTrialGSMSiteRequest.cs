/*
 * Names one site by the pair GsmKey and SiteId; both are [Required], so null, empty or whitespace
 * values fail validation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class ConvertTrialGSMSiteRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
    }
}
