/*
 * Extends UnityAPIResponse with KeyCode and SiteId strings and two Int32 counts, PCAccess and
 * MSAccess.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class CreateGSMSiteResponse: UnityAPIResponse
    {
        
        public System.String KeyCode {get;set;}
        
        public System.String SiteId {get;set;}
        
        /// <summary>
        /// Not nullable, so a missing value reads as 0 rather than null.
        /// </summary>
        public System.Int32 PCAccess {get;set;}
        
        public System.Int32 MSAccess {get;set;}
        
    }
}
