/*
 * Adds no members; all of its values are inherited from UnityAPIResponse.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class DeactivateEndpointsResponse: UnityAPIResponse
    {
    }
}
