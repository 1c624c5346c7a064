/*
 * Holds the values for editing a site. Only GsmKey and SiteId are required. Every other field is
 * optional and may be left null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class EditGSMSiteRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteId {get;set;}
        
        public System.String SiteName {get;set;}
        
        /// <summary>
        /// Nullable here, unlike the required Int32 Seats in CreateGSMSiteRequest, so the field can
        /// stay unset.
        /// </summary>
        public System.Nullable<System.Int32> Seats {get;set;}
        
        public System.String Comments {get;set;}
        
        public System.String BillingCycle {get;set;}
        
        public System.String BillingDate {get;set;}
        
        public System.Nullable<System.Boolean> GlobalPolicies {get;set;}
        
        public System.Nullable<System.Boolean> GlobalOverrides {get;set;}
        
        public System.String PolicyId {get;set;}
        
        public System.String Emails {get;set;}
        
        /// <summary>
        /// Uses EditGSMSiteModule, which adds Enable to each entry; the list may be null.
        /// </summary>
        public System.Collections.Generic.IEnumerable<EditGSMSiteModule> Modules {get;set;}
        
    }
}
