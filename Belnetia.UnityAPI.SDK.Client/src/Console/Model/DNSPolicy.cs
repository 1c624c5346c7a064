using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A global DNS protection policy.
    /// </summary>
    public class DNSPolicy
    {
        public System.String DNSPolicyId {get;set;}

        public System.String PolicyName {get;set;}

        public System.String PolicyDescription {get;set;}
    }
}
