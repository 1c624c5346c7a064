/*
 * Extends UnityAPIResponse with an Int32 TotalCount and a list of DNSPolicy entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetDNSPGlobalPoliciesResponse: UnityAPIResponse
    {
        
        public System.Int32 TotalCount {get;set;}
        
        public System.Collections.Generic.IEnumerable<DNSPolicy> Policies {get;set;}
        
    }
}
