using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Reuses the list response shape, so the site found arrives inside Sites.
    /// </summary>
    public class LookupGSMSiteResponse: GetGSMSitesResponse
    {
    }
}
