/*
 * Pairs a KC string with its list of UsagePeriodInfo entries.
 */
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageInfo
    {
        public string KC { get; set; }

        public IEnumerable<UsagePeriodInfo> PeriodInfo { get; set; }
    }
}
