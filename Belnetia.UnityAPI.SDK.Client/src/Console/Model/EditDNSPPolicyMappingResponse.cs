using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Result of editing a mapping.
    /// </summary>
    public class EditDNSPPolicyMappingResponse: UnityAPIResponse
    {
    }
}
