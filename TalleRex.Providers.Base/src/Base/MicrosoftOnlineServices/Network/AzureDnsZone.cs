/*
 * Newtonsoft.Json models for Azure DNS zone lists and record-set lists, each wrapped in a "value"
 * array. Record sets map only the TTL, FQDN, CNAME, A-record and target-resource fields.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Network;

public class AzureDnsZones
{
    [JsonProperty("value")]
    public AzureDnsZoneItem[] Items { get; set; }
}

public class AzureDnsZoneProperties
{
    [JsonProperty("numberOfRecordSets")]
    public int? NumberOfRecordSets { get; set; }

    [JsonProperty("zoneType")]
    public string ZoneType { get; set; }
}

public class AzureDnsRecordSets
{
    [JsonProperty("value")]
    public AzureDnsRecordSetItem[] Items { get; set; }
}

public class AzureDnsRecordSetProperties
{
    /// <summary>
    /// This JSON name, CNAMERecord and ARecords keep their upper-case letters, and serialization
    /// writes them that way. The TTL is a long and stays null when absent.
    /// </summary>
    [JsonProperty("TTL")]
    public long? Ttl { get; set; }

    [JsonProperty("fqdn")]
    public string Fqdn { get; set; }

    [JsonProperty("CNAMERecord")]
    public AzureDnsCnameRecord CnameRecord { get; set; }

    [JsonProperty("ARecords")]
    public AzureDnsARecord[] ARecords { get; set; }

    [JsonProperty("targetResource")]
    public AzureDnsTargetResource TargetResource { get; set; }
}

public class AzureDnsCnameRecord
{
    [JsonProperty("cname")]
    public string Cname { get; set; }
}

public class AzureDnsARecord
{
    [JsonProperty("ipv4Address")]
    public string Ipv4Address { get; set; }
}

public class AzureDnsTargetResource
{
    [JsonProperty("id")]
    public string Id { get; set; }
}
