/*
 * Names one group by the [Required] GsmKey, SiteId and GroupId; the four fields after these are
 * optional edits.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class EditGSMSiteGroupRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        [Required]
        public System.String GroupId {get;set;}
        
        /// <summary>
        /// A nullable Int32, so null leaves it unset; unlike the other optional fields here, it is
        /// a number rather than a string.
        /// </summary>
        public System.Nullable<System.Int32> Inheritance {get;set;}
        
        public System.String GroupName {get;set;}
        
        public System.String GroupDescription {get;set;}
        
        public System.String PolicyId {get;set;}
        
    }
}
