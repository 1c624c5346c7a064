using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A page of the endpoints of a site.
    /// </summary>
    public class GetGSMSiteEndpointsResponse: UnityAPIResponse
    {
        public System.Int32 TotalAvailable {get;set;}

        public System.Int32 PageNr {get;set;}

        public System.Int32 PageSize {get;set;}

        public System.Collections.Generic.IEnumerable<Endpoint> Endpoints {get;set;}
    }
}
