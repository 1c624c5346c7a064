/*
 * Describes one request in Requests. Its fields match
 * GetDNSPGSMSiteBlockedTrafficResponse_DNSRequest field for field, except that ActionTaken
 * replaces BlockReasonId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetDNSPGSMSiteTrafficByCategoryResponse_DNSRequest
    {
        
        public System.DateTime Timestamp {get;set;}
        
        public System.String HostName {get;set;}
        
        public System.String UserName {get;set;}
        
        public System.String AgentVersion {get;set;}
        
        public System.String SourceIp {get;set;}
        
        public System.String Domain {get;set;}
        
        /// <summary>
        /// DomainIps and CategoryIds may be null, so check them before iterating.
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.String> DomainIps {get;set;}
        
        public System.Collections.Generic.IEnumerable<System.Int32> CategoryIds {get;set;}
        
        /// <summary>
        /// A non-nullable Int32, so an unset value reads as 0.
        /// </summary>
        public System.Int32 ActionTaken {get;set;}
        
    }
}
