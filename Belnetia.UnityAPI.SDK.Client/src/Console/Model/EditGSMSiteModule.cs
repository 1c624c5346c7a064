/*
 * Is one entry of EditGSMSiteRequest.Modules. It has the same Type and LicenseType as
 * CreateGSMSiteModule, plus an Enable flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class EditGSMSiteModule
    {
        
        [Required]
        public System.String Type {get;set;}
        
        [Required]
        public System.String LicenseType {get;set;}
        
        /// <summary>
        /// A plain bool, so [Required] never fails here; an unset value is false.
        /// </summary>
        [Required]
        public System.Boolean Enable {get;set;}
        
    }
}
