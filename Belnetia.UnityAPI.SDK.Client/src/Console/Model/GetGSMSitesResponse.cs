using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Response listing sites.
    /// </summary>
    public class GetGSMSitesResponse: UnityAPIResponse
    {
        public System.Int32 TotalCount {get;set;}

        public System.Collections.Generic.IEnumerable<Site> Sites {get;set;}
    }
}
