using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A DNS protection category.
    /// </summary>
    public class Category
    {
        public System.Int32 Id {get;set;}

        public System.String Name {get;set;}

        public System.String Description {get;set;}
    }
}
