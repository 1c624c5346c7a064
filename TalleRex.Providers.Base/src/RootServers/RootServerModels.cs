// The root-server model that IRootServerProvider names, used by TalleRex.EnterpriseServer.Code's providers (src/TalleRex/Providers/RootServers,
// which are switched off and throw for every call) and this folder's Cancellation and Partition.
namespace TalleRex.Providers.RootServers
{
    /// <summary>
    /// An item a provider holds (a server, order, cancellation, partition ...): PrivateID is its identity at the provider.
    /// </summary>
    public abstract class ServerObject
    {
        public abstract string PrivateID { get; }
    }

    /// <summary>
    /// A provider's switches; a provider that cannot serve sets Disabled when it is created.
    /// </summary>
    public class GlobalSettings
    {
        public bool Disabled { get; set; }
    }

    /// <summary>
    /// Names an item at the provider (a server, product, order, snapshot, storage, IP ...).
    /// </summary>
    public class Key
    {
    }

    public class Server
    {
    }

    public class ServerProduct
    {
    }

    public class ServerSetup
    {
    }

    public class Order
    {
    }

    public class Snapshot
    {
    }

    public class Storage
    {
    }

    public class Traffic
    {
    }

    public class FirewallSetup
    {
    }

    /// <summary>
    /// A disk of a server; Partition names its partitions "DiskID/PartitionID".
    /// </summary>
    public class Disk
    {
        public int DiskID { get; set; }
    }
}
