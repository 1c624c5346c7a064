/*
 * Adds nothing to ReOrDeactivateEndpointsRequest; all of its fields come from that base.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class DeactivateEndpointsRequest: ReOrDeactivateEndpointsRequest
    {
    }
}
