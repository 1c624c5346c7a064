/*
 * Maps a log alert action and splits its pipe-separated Name into three parts through computed
 * getters.
 */
using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class LogAlertAction
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("etag")]
        public string Etag { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Has no JsonProperty, so Newtonsoft matches the "properties" key by name without regard
        /// to case.
        /// </summary>
        public LogAlertActionProperties Properties { get; set; }

        public string SavedSearchName
        {
            get
            {
                // For Name "a|b|c", the three getters return "a", "b" and "c". A null Name gives
                // null. A Name with fewer pipes makes ScheduleId or LogAlertActionId throw
                // IndexOutOfRangeException.
                return Name?.Split('|')[0];
            }
        }

        public string ScheduleId
        {
            get
            {
                return Name?.Split('|')[1];
            }
        }

        public string LogAlertActionId
        {
            get
            {
                return Name?.Split('|')[2];
            }
        }
    }
}
