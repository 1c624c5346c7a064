using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Sets the administrators of a site and their access levels.
    /// </summary>
    public class SetGSMSiteAdminsRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        [Required]
        public System.String SiteId {get;set;}

        [Required]
        public System.Collections.Generic.IEnumerable<GSMSiteAdminEditEntry> Admins {get;set;}
    }
}
