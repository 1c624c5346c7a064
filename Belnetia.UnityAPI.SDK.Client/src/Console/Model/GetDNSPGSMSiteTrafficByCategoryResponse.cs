/*
 * Extends UnityAPIResponse with one page of DNS requests for a site. It also carries the page
 * position, the date range and the site's id and name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetDNSPGSMSiteTrafficByCategoryResponse: UnityAPIResponse
    {
        
        /// <summary>
        /// As in the blocked-traffic response, there is no total count, only this flag with the
        /// non-nullable PageNr and PageSize.
        /// </summary>
        public System.Boolean MoreAvailable {get;set;}
        
        public System.Int32 PageNr {get;set;}
        
        public System.Int32 PageSize {get;set;}
        
        public System.DateTime StartDate {get;set;}
        
        public System.DateTime EndDate {get;set;}
        
        public System.String SiteId {get;set;}
        
        public System.String SiteName {get;set;}
        
        /// <summary>
        /// Each entry is a GetDNSPGSMSiteTrafficByCategoryResponse_DNSRequest; the list may be
        /// null.
        /// </summary>
        public System.Collections.Generic.IEnumerable<GetDNSPGSMSiteTrafficByCategoryResponse_DNSRequest> Requests {get;set;}
        
    }
}
