/*
 * List response for profiles: total_count, items and links are read from JSON, and enumerating the
 * object enumerates Profiles, which throws if items was absent.
 */
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    /// <summary>
    /// Keeps Newtonsoft from treating this IEnumerable as a bare JSON array.
    /// </summary>
    [JsonObject]
    public class CrestProfileCollection : CrestBaseObject, IEnumerable<CrestProfile>
    {

        [JsonProperty("total_count")]
        public int Count { get; set; }

        [JsonProperty("items")]
        public IEnumerable<CrestProfile> Profiles { get; set; }

        [JsonProperty("links")]
        public CrestBaseLinks Links { get; set; }


        public IEnumerator<CrestProfile> GetEnumerator()
        {
            return Profiles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
