using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Result of creating a mapping.
    /// </summary>
    public class CreateDNSPPolicyMappingResponse: UnityAPIResponse
    {
        public System.String MappingId {get;set;}
    }
}
