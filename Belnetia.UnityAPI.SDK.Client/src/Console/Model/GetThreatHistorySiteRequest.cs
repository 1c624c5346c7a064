using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for the threat history of a site; dates and paging are optional.
    /// </summary>
    public class GetThreatHistorySiteRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        public System.Nullable<System.DateTime> StartDate {get;set;}

        public System.Nullable<System.DateTime> EndDate {get;set;}

        public System.String ReturnedInfo {get;set;}

        public System.Nullable<System.Int32> PageSize {get;set;}

        public System.Nullable<System.Int32> PageNr {get;set;}
    }
}
