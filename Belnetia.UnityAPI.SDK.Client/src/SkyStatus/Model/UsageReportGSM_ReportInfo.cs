/*
 * Base report header holding ReportType, EffectiveDate and GSMKey, which match the request field
 * names; subclassed for the sites and endpoints headers.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageReportGSM_ReportInfo
    {
        public string ReportType { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public string GSMKey { get; set; }
    }
}
