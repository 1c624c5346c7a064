/*
 * Filters a metric by one dimension: its name, an operator and the values it applies to.
 */
using System.Xml.Serialization;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricDimension
    {
        #region Properties

        public string Name { get; set; }

        public string Operator { get; set; }

        public string[] Values { get; set; }

        #endregion
    }
}
