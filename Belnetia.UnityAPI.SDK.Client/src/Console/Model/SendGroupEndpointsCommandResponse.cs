using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Result of sending a command to a group.
    /// </summary>
    public class SendGroupEndpointsCommandResponse: UnityAPIResponse
    {
    }
}
