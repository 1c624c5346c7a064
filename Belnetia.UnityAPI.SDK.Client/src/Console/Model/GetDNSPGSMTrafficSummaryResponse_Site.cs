/*
 * Holds one site's id and name with three Int32 request counts. Because the counts are not
 * nullable, an unset count reads as 0.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetDNSPGSMTrafficSummaryResponse_Site
    {
        
        public System.String SiteId {get;set;}
        
        public System.String SiteName {get;set;}
        
        public System.Int32 DNSRequests {get;set;}
        
        public System.Int32 BlockedDNSRequests {get;set;}
        
        public System.Int32 RiskyDNSRequests {get;set;}
        
    }
}
