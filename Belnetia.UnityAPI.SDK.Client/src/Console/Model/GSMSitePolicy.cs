using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A policy as a site sees it: its own, or a global one of the GSM key.
    /// </summary>
    public class GSMSitePolicy: GSMPolicy
    {
        public System.Boolean GlobalPolicy {get;set;}
    }
}
