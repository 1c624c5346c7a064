/*
 * Names one group by the [Required] strings GsmKey, SiteId and GroupId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class DeleteGSMSiteGroupRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        [Required]
        public System.String GroupId {get;set;}
        
        /// <summary>
        /// The only optional member here; leaving it null still passes validation.
        /// </summary>
        public System.String NewGroupId {get;set;}
        
    }
}
