using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Databases
{
    /// <summary>Azure Database for PostgreSQL flexible-server inventory for one
    /// resource group.</summary>
    public class AzurePostgreSqlServers
    {
        /// <summary>
        /// Maps the "value" array of the list response.
        /// </summary>
        [JsonProperty("value")]
        public AzurePostgreSqlServerItem[] Items { get; set; }
    }
}
