using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Result of setting the administrators of a site.
    /// </summary>
    public class SetGSMSiteAdminsResponse: UnityAPIResponse
    {
    }
}
