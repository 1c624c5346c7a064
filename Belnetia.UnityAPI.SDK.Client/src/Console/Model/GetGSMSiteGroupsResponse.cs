using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Response listing the groups of a site.
    /// </summary>
    public class GetGSMSiteGroupsResponse: UnityAPIResponse
    {
        public System.Int32 TotalCount {get;set;}

        public System.Collections.Generic.IEnumerable<Group> Groups {get;set;}
    }
}
