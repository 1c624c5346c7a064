using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Request for the traffic totals of every site; the dates are optional.
    /// </summary>
    public class GetDNSPGSMTrafficSummaryRequest
    {
        [Required]
        public System.String GsmKey {get;set;}

        public System.Nullable<System.DateTime> StartDate {get;set;}

        public System.Nullable<System.DateTime> EndDate {get;set;}
    }
}
