/*
 * Metric alert settings built on an AlertTemplate: numeric severity, evaluation frequency and
 * window size strings, and a list of criteria entities that point back to this template.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricAlertTemplate
    {
        public int Id { get; set; }
        public AlertTemplate AlertTemplate { get; set; }
        public int Severity { get; set; }
        public string EvaluationFrequency { get; set; }
        public string WindowSize { get; set; }
        public List<MetricCriteriaEntity> Criterias { get; set; }
    }
}
