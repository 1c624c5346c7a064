/*
 * One page of Graph users. NextLink points to the next page, and DeltaLink, on the last page of a
 * delta query, points to the next round. Users starts empty, so a reply without "value" yields an
 * empty list and not null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.GraphRestApi
{
    public class UsersResponse
    {
        public UsersResponse()
        {
            Users = new List<GraphUser>();
        }

        [JsonProperty("value")]
        public List<GraphUser> Users { get; set; }

        [JsonProperty("@odata.nextLink")]
        public string NextLink { get; set; }

        [JsonProperty("@odata.deltaLink")]
        public string DeltaLink { get; set; }
    }
}
