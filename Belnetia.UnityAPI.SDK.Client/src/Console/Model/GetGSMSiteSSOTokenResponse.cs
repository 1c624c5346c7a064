using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Has the same shape as the GSM key one.
    /// </summary>
    public class GetGSMSiteSSOTokenResponse: GetGSMSSOTokenResponse
    {
    }
}
