using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Result of resuming a site.
    /// </summary>
    public class ResumeGSMSiteResponse: UnityAPIResponse
    {
    }
}
