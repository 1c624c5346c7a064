using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for a page of the blocked requests of a site.
    /// </summary>
    public class GetDNSPGSMSiteBlockedTrafficRequest: GetDNSPGSMSiteTrafficSummaryRequest
    {
        public System.Nullable<System.Int32> PageSize {get;set;}

        public System.Nullable<System.Int32> PageNr {get;set;}
    }
}
