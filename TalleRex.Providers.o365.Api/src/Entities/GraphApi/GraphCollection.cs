/*
 * Wraps a Graph "value" array so callers can enumerate the items directly.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace TalleRex.Providers.o365.Api.Entities.GraphApi
{
    /// <summary>
    /// Without JsonObject, Newtonsoft would treat this IEnumerable as a JSON array and skip the
    /// "value" key.
    /// </summary>
    [JsonObject]
    public class GraphCollection<T> : IEnumerable<T>
    {
        [JsonProperty("value")]
        public IEnumerable<T> Items { get; set; }

        public IEnumerator<T> GetEnumerator()
        {
            // Throws NullReferenceException when Items is null, for example when the JSON has no
            // "value" member.
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
