/*
 * Holds a metric alert's severity, evaluation frequency, window size, criteria list and saved
 * search, tied to its AlertTemplate.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricAlertTemplate
    {
        #region Properties

        public int Id { get; set; }
        public AlertTemplate AlertTemplate { get; set; }
        /// <summary>
        /// Severity is an int here, whereas log alerts keep it as a string.
        /// </summary>
        public int Severity { get; set; }
        public string EvaluationFrequency { get; set; }
        public string WindowSize { get; set; }
        public List<MetricCriteriaObject> Criterias { get; set; }
        public SavedSearchObject SavedSearchEntity { get; set; }

        #endregion
    }
}
