using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// An administrator of a site and the access level to give it.
    /// </summary>
    public class GSMSiteAdminEditEntry
    {
        [Required]
        public System.String UserId {get;set;}

        [Required]
        public System.Int32 AccessLevel {get;set;}
    }
}
