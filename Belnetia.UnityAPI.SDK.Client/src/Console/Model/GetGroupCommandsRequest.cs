/*
 * Matches GetCommandsRequest, except that it swaps the optional EndpointId for a [Required]
 * GroupId, so each query names one group. Command, CommandState, the date range, the order and the
 * paging fields remain optional.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetGroupCommandsRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        [Required]
        public System.String GroupId {get;set;}
        
        public System.String Command {get;set;}
        
        public System.String CommandState {get;set;}
        
        /// <summary>
        /// StartDate and EndDate are nullable, so either bound of the range may be left open.
        /// </summary>
        public System.Nullable<System.DateTime> StartDate {get;set;}
        
        public System.Nullable<System.DateTime> EndDate {get;set;}
        
        public System.String Order {get;set;}
        
        public System.String OrderDirection {get;set;}
        
        /// <summary>
        /// PageSize and PageNr are nullable, and no attribute sets their range.
        /// </summary>
        public System.Nullable<System.Int32> PageSize {get;set;}
        
        public System.Nullable<System.Int32> PageNr {get;set;}
        
    }
}
