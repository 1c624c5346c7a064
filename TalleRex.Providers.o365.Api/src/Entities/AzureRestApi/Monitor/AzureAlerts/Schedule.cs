using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    /// <summary>
    /// One saved-search schedule as returned by the alerts API. The two derived names are cut out
    /// of its resource id path.
    /// </summary>
    public class Schedule
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("etag")]
        public string Etag { get; set; }
        [JsonProperty("properties")]
        public ScheduleProperties Properties { get; set; }

        /// <summary>
        /// Takes segment 9 of the id split on '/', empty segments left out, so an id with or
        /// without a leading '/' gives the saved search name. A null id gives null, but an id with
        /// fewer than ten segments throws IndexOutOfRangeException.
        /// </summary>
        public string SavedSearchName => Id?.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)[9];
        /// <summary>
        /// Takes the last path segment, or null when Id is null.
        /// </summary>
        public string ScheduleId => Id?.Split('/').Last();
    }

    public class ScheduleProperties
    {
        /// <summary>
        /// These have no JsonProperty, so Json.NET binds them by property name, case-insensitively.
        /// </summary>
        public int Interval { get; set; }
        public int QueryTimeSpan { get; set; }
        public bool Enabled { get; set; }
        public bool NearRealTime { get; set; }
    }
}
