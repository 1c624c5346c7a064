/*
 * Carries a log alert rule's settings in one flat serializable object: workspace and group, name,
 * threshold, aggregation, action group, severity, saved search name and query, schedule and
 * enabled flag.
 */
#region Usings

using System;

#endregion

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

[Serializable]
public class LogAlertRuleRequest
{
    #region Properties

    public string WorkspaceResourceId { get; set; }
    public string WorkspaceLocation { get; set; }
    public string ResourceGroup { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string ThresholdOperator { get; set; }
    public decimal ThresholdValue { get; set; }
    public string TimeAggregation { get; set; }
    public string MetricMeasureColumn { get; set; }
    public string ActionGroupId { get; set; }
    public string CustomEmailSubject { get; set; }
    public string Severity { get; set; }
    public string SavedSearchName { get; set; }
    public string SavedSearchQuery { get; set; }
    public int ScheduleInterval { get; set; }
    public int ScheduleQueryTimeSpan { get; set; }
    /// <summary>
    /// These counts have no initializer, so unlike in LogAlertActionTemplate they start at 0 unless
    /// set.
    /// </summary>
    public int NumberOfEvaluationPeriods { get; set; }
    public int MinFailingPeriodsToAlert { get; set; }
    public bool Enabled { get; set; }

    #endregion
}
