/*
 * Holds the values for creating a site. The required strings are the key, name, comments and
 * emails. Billing and policy settings are optional, and a list of CreateGSMSiteModule entries can
 * be attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class CreateGSMSiteRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String SiteName {get;set;}
        
        /// <summary>
        /// [Required] on a non-nullable Int32 never fails because the value can't be null, so Seats
        /// = 0 still passes validation.
        /// </summary>
        [Required]
        public System.Int32 Seats {get;set;}
        
        [Required]
        public System.String Comments {get;set;}
        
        public System.String BillingCycle {get;set;}
        
        public System.String BillingDate {get;set;}
        
        /// <summary>
        /// Nullable so the flag can stay unset (null) instead of defaulting to false;
        /// GlobalOverrides and Trial work the same way.
        /// </summary>
        public System.Nullable<System.Boolean> GlobalPolicies {get;set;}
        
        public System.Nullable<System.Boolean> GlobalOverrides {get;set;}
        
        public System.String PolicyId {get;set;}
        
        [Required]
        public System.String Emails {get;set;}
        
        public System.Nullable<System.Boolean> Trial {get;set;}
        
        /// <summary>
        /// May be null or empty; no attribute here demands any entries.
        /// </summary>
        public System.Collections.Generic.IEnumerable<CreateGSMSiteModule> Modules {get;set;}
        
    }
}
