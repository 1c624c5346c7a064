using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Reactivates endpoints; the same shape as the deactivation request.
    /// </summary>
    public class ReactivateEndpointsRequest: ReOrDeactivateEndpointsRequest
    {
    }
}
