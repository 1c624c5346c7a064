using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A policy of a GSM key.
    /// </summary>
    public class GSMPolicy
    {
        public System.String PolicyId {get;set;}

        public System.String PolicyName {get;set;}

        public System.String PolicyDescription {get;set;}

        public System.String PolicyType {get;set;}

        public System.DateTime DateCreated {get;set;}

        public System.Boolean LivePolicy {get;set;}

        public System.Boolean PendingPolicy {get;set;}

        public System.Boolean Deleted {get;set;}

        public System.Boolean Canned {get;set;}

        public System.Boolean DefaultSetting {get;set;}
    }
}
