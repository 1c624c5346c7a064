using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Result of applying a policy to a group.
    /// </summary>
    public class SetPolicyGroupEndpointsResponse: UnityAPIResponse
    {
    }
}
