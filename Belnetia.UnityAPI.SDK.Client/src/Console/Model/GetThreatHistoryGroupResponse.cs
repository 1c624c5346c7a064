using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// Has the same shape as the site threat history.
    /// </summary>
    public class GetThreatHistoryGroupResponse: GetThreatHistorySiteResponse
    {
    }
}
