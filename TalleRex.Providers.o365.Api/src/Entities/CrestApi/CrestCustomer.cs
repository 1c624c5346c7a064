/*
 * Partner customer as returned by the API: its identity (provider, type, tenant ids) and links to
 * itself, its addresses and its profiles.
 */
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    /// <summary>
    /// Customer of partner account
    /// </summary>
    public class CrestCustomer : CrestBaseObject
    {
        [Newtonsoft.Json.JsonProperty("identity")]
        public CrestIdentity Identity { get; set; }

        [Newtonsoft.Json.JsonProperty("links")]
        public CrestCustomerLinks Links { get; set; }
    }
}
