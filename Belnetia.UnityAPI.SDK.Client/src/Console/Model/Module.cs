using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A module of a site and the license type it runs under.
    /// </summary>
    public class Module
    {
        public System.String Type {get;set;}

        public System.String LicenseType {get;set;}
    }
}
