/*
 * Carries the values for creating a group inside a site. GsmKey, SiteId, GroupName and
 * GroupDescription are [Required], so DataAnnotations validation rejects any that is null, empty
 * or whitespace.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class CreateGSMSiteGroupRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        [Required]
        public System.String GroupName {get;set;}
        
        [Required]
        public System.String GroupDescription {get;set;}
        
        /// <summary>
        /// PolicyId is the only member without [Required], so it may be left null.
        /// </summary>
        public System.String PolicyId {get;set;}
        
    }
}
