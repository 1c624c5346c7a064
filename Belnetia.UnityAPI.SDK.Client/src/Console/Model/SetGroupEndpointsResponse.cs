using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Result of moving endpoints into a group.
    /// </summary>
    public class SetGroupEndpointsResponse: UnityAPIResponse
    {
    }
}
