using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for the endpoints of a site; every filter is optional.
    /// </summary>
    public class GetGSMSiteEndpointsRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        public System.String Type {get;set;}

        public System.String HostName {get;set;}

        public System.String MachineId {get;set;}

        public System.String Order {get;set;}

        public System.String OrderDirection {get;set;}

        public System.Nullable<System.Int32> PageSize {get;set;}

        public System.Nullable<System.Int32> PageNr {get;set;}
    }
}
