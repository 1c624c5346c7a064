using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for the traffic totals of one site.
    /// </summary>
    public class GetDNSPGSMSiteTrafficSummaryRequest: GetDNSPGSMTrafficSummaryRequest
    {
        [Required]
        public System.String SiteId {get;set;}
    }
}
