using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A group of endpoints in a site.
    /// </summary>
    public class Group
    {
        public System.String GroupId {get;set;}

        public System.String GroupName {get;set;}

        public System.String GroupDescription {get;set;}

        public System.String GroupCode {get;set;}

        public System.String GroupPolicyId {get;set;}

        public System.String GroupPolicyName {get;set;}

        public System.Int32 Endpoints {get;set;}
    }
}
