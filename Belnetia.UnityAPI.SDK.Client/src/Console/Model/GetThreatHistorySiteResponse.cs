using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A page of threat history.
    /// </summary>
    public class GetThreatHistorySiteResponse: UnityAPIResponse
    {
        public System.Boolean MoreAvailable {get;set;}

        public System.Int32 PageNr {get;set;}

        public System.Int32 PageSize {get;set;}

        public System.DateTime StartDate {get;set;}

        public System.DateTime EndDate {get;set;}
    }
}
