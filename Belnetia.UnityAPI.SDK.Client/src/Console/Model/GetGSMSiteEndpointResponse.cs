using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Reuses the list response shape, so a single endpoint arrives inside Endpoints.
    /// </summary>
    public class GetGSMSiteEndpointResponse: GetGSMSiteEndpointsResponse
    {
    }
}
