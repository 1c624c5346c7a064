/*
 * Describes a log alert action's settings, its threshold and its notification group ids. None of
 * these properties carry JsonProperty, so Newtonsoft matches JSON keys by property name without
 * regard to case.
 */
using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class LogAlertActionProperties
    {
        public string Type { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Threshold Threshold { get; set; }

        public AzNsNotification AzNsNotification { get; set; }

        public string Severity { get; set; }

        /// <summary>
        /// Stays false when the member is absent.
        /// </summary>
        public bool ScheduleTypeSpecified { get; set; }

        public int Version { get; set; }
    }

    public class AzNsNotification
    {
        public string[] GroupIds { get; set; }

        public string CustomEmailSubject { get; set; }
    }

    /// <summary>
    /// Operator is kept as raw text; nothing here checks which operators are allowed.
    /// </summary>
    public class Threshold
    {
        public string Operator { get; set; }

        public int Value { get; set; }
    }
}
