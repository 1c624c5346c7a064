/*
 * Names one group by the [Required] GsmKey, SiteId and GroupId. It can also set the ordering and
 * paging of the endpoints listed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetGSMGroupEndpointsRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        [Required]
        public System.String GroupId {get;set;}
        
        /// <summary>
        /// Order and OrderDirection are free strings; no attribute restricts their values.
        /// </summary>
        public System.String Order {get;set;}
        
        public System.String OrderDirection {get;set;}
        
        /// <summary>
        /// Nullable, so leaving PageSize or PageNr null sends no value for it.
        /// </summary>
        public System.Nullable<System.Int32> PageSize {get;set;}
        
        public System.Nullable<System.Int32> PageNr {get;set;}
        
    }
}
