using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// The details of a GSM key: its modules.
    /// </summary>
    public class GetGSMDetailsResponse: UnityAPIResponse
    {
        public System.Collections.Generic.IEnumerable<GetGSMDetailsModule> Modules {get;set;}
    }
}
