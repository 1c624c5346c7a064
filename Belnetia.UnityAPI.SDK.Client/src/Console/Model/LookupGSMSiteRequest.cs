using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Looks a site up by its key code.
    /// </summary>
    public class LookupGSMSiteRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteKeycode {get;set;}
    }
}
