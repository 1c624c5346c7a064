using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for a page of the requests of a site in the given categories (comma-separated ids).
    /// </summary>
    public class GetDNSPGSMSiteTrafficByCategoryRequest: GetDNSPGSMSiteBlockedTrafficRequest
    {
        public System.String Categories {get;set;}
    }
}
