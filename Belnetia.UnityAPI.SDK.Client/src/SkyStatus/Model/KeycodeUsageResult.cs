/*
 * Base class for both license status responses, holding a ContinuationToken, a nullable Date and
 * the UsageInfo entries in QueryResults.
 */
using System;
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class KeycodeUsageResult : UnityAPIResponse
    {
        public string ContinuationToken { get; set; }

        public DateTime? Date { get; set; }

        public IEnumerable<UsageInfo> QueryResults { get; set; }
    }
}
