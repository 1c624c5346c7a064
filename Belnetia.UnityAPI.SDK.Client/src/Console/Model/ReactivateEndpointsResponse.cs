using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Result of reactivating endpoints.
    /// </summary>
    public class ReactivateEndpointsResponse: UnityAPIResponse
    {
    }
}
