/*
 * Binds a MySQL flexible-server listing from its ARM "value" array through Newtonsoft.Json
 * attribute mapping, and for each server its admin login, version, state, host name, network and
 * data-encryption settings.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Databases
{
    /// <summary>Azure Database for MySQL flexible-server inventory for one resource
    /// group.</summary>
    public class AzureMySqlServers
    {
        [JsonProperty("value")]
        public AzureMySqlServerItem[] Items { get; set; }
    }

    public class AzureMySqlServerProperties
    {
        [JsonProperty("administratorLogin")]
        public string AdministratorLogin { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Kept as the raw string from the response; no states are listed or checked here.
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("fullyQualifiedDomainName")]
        public string FullyQualifiedDomainName { get; set; }

        [JsonProperty("network")]
        public AzureDbNetwork Network { get; set; }

        [JsonProperty("dataEncryption")]
        public AzureDbDataEncryption DataEncryption { get; set; }
    }
}
