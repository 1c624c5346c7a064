/*
 * Represents one activity log record: table, tenant, timestamps, resource, operation, level,
 * status, correlation and operation ids, caller, category, provider and extra properties.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

public class AzureActivityItem
{
    /// <summary>
    /// Starts Properties as an empty list, so entries can be added without a null check; each entry
    /// is a string array.
    /// </summary>
    public AzureActivityItem()
    {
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
