/*
 * Asks for commands across a site. Only GsmKey and SiteId are [Required]. EndpointId, Command,
 * CommandState and the date range are optional filters. Order, OrderDirection, PageSize and PageNr
 * shape the result.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetCommandsRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        public System.String EndpointId {get;set;}
        
        public System.String Command {get;set;}
        
        public System.String CommandState {get;set;}
        
        /// <summary>
        /// StartDate and EndDate are nullable, so either bound of the range can be left open.
        /// </summary>
        public System.Nullable<System.DateTime> StartDate {get;set;}
        
        public System.Nullable<System.DateTime> EndDate {get;set;}
        
        public System.String Order {get;set;}
        
        public System.String OrderDirection {get;set;}
        
        /// <summary>
        /// PageSize and PageNr are nullable Int32s; null leaves them unset, and no attribute limits
        /// their range.
        /// </summary>
        public System.Nullable<System.Int32> PageSize {get;set;}
        
        public System.Nullable<System.Int32> PageNr {get;set;}
        
    }
}
