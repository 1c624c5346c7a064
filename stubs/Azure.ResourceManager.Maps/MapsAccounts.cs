// Stand-in for Azure.ResourceManager.Maps (not served by any registry): the Azure Maps account's SAS tokens come from
// Azure Resource Manager, a cloud service that cannot be had here. The account is addressed as the real client does
// (its resource id); asking it for a token refuses.
using System;
using Azure.Core;
using Azure.ResourceManager.Maps.Models;

namespace Azure.ResourceManager.Maps
{
    public class MapsAccountResource
    {
        public MapsAccountResource(ArmClient client, ResourceIdentifier id)
        {
            Client = client;
            Id = id;
        }

        public ArmClient Client { get; }
        public ResourceIdentifier Id { get; }

        public static ResourceIdentifier CreateResourceIdentifier(string subscriptionId, string resourceGroupName, string accountName)
        {
            return new ResourceIdentifier($"/subscriptions/{subscriptionId}/resourceGroups/{resourceGroupName}/providers/Microsoft.Maps/accounts/{accountName}");
        }

        public virtual Response<MapsAccountSasToken> GetSas(MapsAccountSasContent content, System.Threading.CancellationToken cancellationToken = default)
        {
            throw new RequestFailedException($"Azure Resource Manager is not reachable from this installation (stand-in client for {Id}).");
        }
    }

    public static class MapsExtensions
    {
        public static MapsAccountResource GetMapsAccountResource(this ArmClient client, ResourceIdentifier id)
        {
            return new MapsAccountResource(client, id);
        }
    }
}

namespace Azure.ResourceManager.Maps.Models
{
    public readonly struct MapsSigningKey : IEquatable<MapsSigningKey>
    {
        private readonly string _value;

        public MapsSigningKey(string value) => _value = value;

        public static MapsSigningKey ManagedIdentity { get; } = new MapsSigningKey("managedIdentity");

        public bool Equals(MapsSigningKey other) => string.Equals(_value, other._value, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is MapsSigningKey other && Equals(other);
        public override int GetHashCode() => _value?.ToLowerInvariant().GetHashCode() ?? 0;
        public override string ToString() => _value;
    }

    public class MapsAccountSasContent
    {
        public MapsAccountSasContent(MapsSigningKey signingKey, string principalId, int maxRatePerSecond, string start, string expiry)
        {
            SigningKey = signingKey;
            PrincipalId = principalId;
            MaxRatePerSecond = maxRatePerSecond;
            Start = start;
            Expiry = expiry;
        }

        public MapsSigningKey SigningKey { get; }
        public string PrincipalId { get; }
        public int MaxRatePerSecond { get; }
        public string Start { get; }
        public string Expiry { get; }
    }

    public class MapsAccountSasToken
    {
        public string AccountSasToken { get; set; }
    }
}
