using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Response listing the policies of a site.
    /// </summary>
    public class GetGSMSitePoliciesResponse: UnityAPIResponse
    {
        public System.Int32 TotalCount {get;set;}

        public System.Boolean Deleted {get;set;}

        public System.Collections.Generic.IEnumerable<GSMSitePolicy> Policies {get;set;}
    }
}
