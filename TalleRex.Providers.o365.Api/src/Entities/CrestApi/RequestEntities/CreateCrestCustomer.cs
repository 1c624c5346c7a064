/*
 * Request body for creating a customer: domain prefix, user name and password, plus the customer
 * and profile objects nested under their own keys.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi.RequestEntities
{
    public class CreateCrestCustomer
    {
        [JsonProperty("domain_prefix")]
        public string Domain { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("customer")]
        public CrestCustomer Customer { get; set; }

        [JsonProperty("profile")]
        public CrestProfile Profile { get; set; }
    }
}
