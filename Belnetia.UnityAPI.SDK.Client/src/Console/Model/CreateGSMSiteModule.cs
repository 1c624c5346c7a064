/*
 * Is one entry of CreateGSMSiteRequest.Modules, holding a Type string and a LicenseType string,
 * both [Required].
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class CreateGSMSiteModule
    {
        
        [Required]
        public System.String Type {get;set;}
        
        [Required]
        public System.String LicenseType {get;set;}
        
    }
}
