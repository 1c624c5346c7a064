/*
 * Extends UnityAPIResponse with a non-nullable date range and a list of per-site
 * GetDNSPGSMTrafficSummaryResponse_Site totals. GetDNSPGSMSiteTrafficSummaryResponse reuses this
 * shape unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetDNSPGSMTrafficSummaryResponse: UnityAPIResponse
    {
        
        public System.DateTime StartDate {get;set;}
        
        public System.DateTime EndDate {get;set;}
        
        public System.Collections.Generic.IEnumerable<GetDNSPGSMTrafficSummaryResponse_Site> Sites {get;set;}
        
    }
}
