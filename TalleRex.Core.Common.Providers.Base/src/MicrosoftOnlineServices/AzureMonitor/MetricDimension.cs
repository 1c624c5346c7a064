/*
 * Holds a dimension name, an operator string and an array of values.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricDimension
    {
        public string Name { get; set; }
        public string Operator { get; set; }
        public string[] Values { get; set; }
    }
}
