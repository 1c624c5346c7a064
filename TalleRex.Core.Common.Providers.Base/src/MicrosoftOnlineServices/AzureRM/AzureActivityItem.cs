/*
 * Carries one Azure activity log record: table and tenant, generation and submission times,
 * resource identifiers and provider, operation name and id, level, status, caller, category and
 * correlation id.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public class AzureActivityItem
    {
        public AzureActivityItem()
        {
            // Properties starts as an empty list, not null, so callers can add string arrays to it
            // at once.
            Properties = new List<string[]>();
        }
        public string Table { get; set; }
        public string TenantId { get; set; }
        public DateTime TimeGenerated { get; set; }
        public string SourceSystem { get; set; }
        public string ResourceId { get; set; }
        public string Type { get; set; }
        public string OperationName { get; set; }
        public string Level { get; set; }
        public string ActivityStatus { get; set; }
        public string CorrelationId { get; set; }
        public string Caller { get; set; }
        public string Category { get; set; }
        public List<string[]> Properties { get; set; }
        public DateTime EventSubmissionTimestamp { get; set; }
        public string OperationId { get; set; }
        public string ResourceProvider { get; set; }
        public string Resource { get; set; }
        public string EventDataId { get; set; }
    }
}
