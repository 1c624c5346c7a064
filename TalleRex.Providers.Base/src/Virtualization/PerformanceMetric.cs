using System;

namespace TalleRex.Providers.Virtualization
{
    /// <summary>
    /// Represents a performance metric.
    /// </summary>
    public class PerformanceMetric
    {
        /// <summary>
        /// Date of measurement, UTC.
        /// </summary>
        public System.DateTime Date { get; set; }

        /// <summary>
        /// Value of metric.
        /// </summary>
        public decimal Value { get; set; }
    }
}
