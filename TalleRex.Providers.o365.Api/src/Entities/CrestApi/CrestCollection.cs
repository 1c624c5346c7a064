/*
 * Generic wrapper for partner API list responses: total_count and items are read from JSON, and
 * enumerating the object enumerates Items.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    /// <summary>
    /// Makes Newtonsoft read this IEnumerable as a JSON object with properties instead of as a bare
    /// array.
    /// </summary>
    [JsonObject]
    public class CrestCollection<T> : CrestBaseObject, IEnumerable<T>
    {
        [JsonProperty("total_count")]
        public int Count { get; set; }
        [JsonProperty("items")]

        public IEnumerable<T> Items { get; set; }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
