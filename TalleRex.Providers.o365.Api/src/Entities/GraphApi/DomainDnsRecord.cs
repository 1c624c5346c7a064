/*
 * Maps one domain DNS record, with a property for each kind of record data; any member missing
 * from the JSON leaves its property null.
 */
using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.o365.Api.Entities.GraphApi
{
    public class DomainDnsRecord
    {
        [JsonProperty("label")]
        public string Label { get; set; }

        /// <summary>
        /// The JSON key "recordType" maps to Type.
        /// </summary>
        [JsonProperty("recordType")]
        public string Type { get; set; }

        [JsonProperty("mailExchange")]
        public string MailExchange { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("canonicalName")]
        public string CanonicalName { get; set; }

        [JsonProperty("nameTarget")]
        public string NameTarget { get; set; }

        /// <summary>
        /// Port, Priority, Weight and Preference are nullable, so a missing member reads as null
        /// rather than zero.
        /// </summary>
        [JsonProperty("port")]
        public int? Port { get; set; }

        [JsonProperty("priority")]
        public int? Priority { get; set; }

        [JsonProperty("weight")]
        public int? Weight { get; set; }

        [JsonProperty("protocol")]
        public string Protocol { get; set; }

        [JsonProperty("preference")]
        public int? Preference { get; set; }

        /// <summary>
        /// Ttl is kept as a string, so a numeric ttl in the JSON is read as its text.
        /// </summary>
        [JsonProperty("ttl")]
        public string Ttl { get; set; }
    }
}
