/*
 * Newtonsoft.Json shapes for a list of SQL firewall rules. The JSON array under "value" fills
 * Items, and each item carries an id, a name and a properties object.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Sql
{
    public class AzureSqlFirewallRules
    {
        [JsonProperty("value")]
        public AzureSqlFirewallRuleItem[] Items { get; set; }
    }

    public class AzureSqlFirewallRuleItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public AzureSqlFirewallRuleProperties Properties { get; set; }
    }
}
