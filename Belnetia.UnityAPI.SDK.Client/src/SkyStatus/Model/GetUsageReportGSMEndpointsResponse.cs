/*
 * Pairs the endpoints report header, which carries Count and ContinuationToken, with the endpoint
 * entries themselves.
 */
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetUsageReportGSMEndpointsResponse : UnityAPIResponse
    {
        public UsageReportGSM_ReportInfoEndpoints ReportInfo { get; set; }

        public IEnumerable<UsageReportGSM_EndpointEntry> Endpoints { get; set; }
    }
}
