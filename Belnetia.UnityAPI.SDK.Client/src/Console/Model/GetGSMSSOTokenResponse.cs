using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// The signed-in address of the web console.
    /// </summary>
    public class GetGSMSSOTokenResponse: UnityAPIResponse
    {
        public System.String Url {get;set;}
    }
}
