/*
 * Extends UnityAPIResponse with an Int32 TotalCount, a Deleted flag and a list of GSMPolicy
 * entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetGSMPoliciesResponse: UnityAPIResponse
    {
        
        public System.Int32 TotalCount {get;set;}
        
        /// <summary>
        /// A plain bool, so an unset value reads as false.
        /// </summary>
        public System.Boolean Deleted {get;set;}
        
        public System.Collections.Generic.IEnumerable<GSMPolicy> Policies {get;set;}
        
    }
}
