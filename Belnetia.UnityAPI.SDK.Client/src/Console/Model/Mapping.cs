using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A mapping of a DNS protection policy.
    /// </summary>
    public class Mapping
    {
        public System.String MappingId {get;set;}

        public System.String Type {get;set;}

        public System.String Value {get;set;}

        public System.String DNSPolicyId {get;set;}
    }
}
