/*
 * Newtonsoft.Json shapes for an ARM listing of SQL servers, nested the same way as the JSON. The
 * "value" array becomes Items; each item holds identity, type and location plus a properties
 * object, and that object holds an optional administrators block. Wire names come from
 * JsonProperty, so renaming a C# property leaves the JSON name intact.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Sql
{
    /// <summary>ARM GET .../providers/Microsoft.Sql/servers</summary>
    public class AzureSqlServers
    {
        [JsonProperty("value")]
        public AzureSqlServerItem[] Items { get; set; }
    }

    public class AzureSqlServerItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        /// <summary>
        /// Null when the item has no "properties" member, so check it before reading nested values.
        /// </summary>
        [JsonProperty("properties")]
        public AzureSqlServerProperties Properties { get; set; }
    }

    public class AzureSqlServerProperties
    {
        [JsonProperty("administratorLogin")]
        public string AdministratorLogin { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("fullyQualifiedDomainName")]
        public string FullyQualifiedDomainName { get; set; }

        [JsonProperty("publicNetworkAccess")]
        public string PublicNetworkAccess { get; set; }

        [JsonProperty("minimalTlsVersion")]
        public string MinimalTlsVersion { get; set; }

        [JsonProperty("restrictOutboundNetworkAccess")]
        public string RestrictOutboundNetworkAccess { get; set; }

        [JsonProperty("administrators")]
        public AzureSqlServerAdministrators Administrators { get; set; }
    }

    public class AzureSqlServerAdministrators
    {
        [JsonProperty("administratorType")]
        public string AdministratorType { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        /// <summary>
        /// Nullable so that a missing azureADOnlyAuthentication stays null rather than reading as
        /// false.
        /// </summary>
        [JsonProperty("azureADOnlyAuthentication")]
        public bool? AzureADOnlyAuthentication { get; set; }
    }
}
