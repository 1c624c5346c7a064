// The contract of TalleRex.EnterpriseServer.Code's root-server providers (src/TalleRex/Providers/RootServers), which this folder's Cancellation
// and Partition use.
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.RootServers
{
    public interface IRootServerProvider
    {
        string LastError { get; }
        Action<string> Error { get; set; }
        string Logo { get; }
        string Icon { get; }
        string Name { get; }
        string Description { get; }
        string Currency { get; }
        GlobalSettings Settings { get; }
        IEnumerable<ServerProduct> GetProducts(Boolean SpecialOffers = false);
        ServerProduct GetProduct(Key product);
        IEnumerable<Server> GetServers();
        Server GetServer(Key server);
        bool Start(Key server);
        bool Shutdown(Key server);
        /// <summary>
        /// Without these arguments the reboot type is RebootTypes.Software, which is 0, and
        /// rescueOS is null.
        /// </summary>
        bool Reboot(Key server, RebootTypes type = RebootTypes.Software, Key rescueOS = null);
        bool FactoryReset(Key server, ServerSetup setup);
        bool OrderServer(Key product, ServerSetup setup = null);
        bool BootIntoRescue(Key server);
        bool IsInRescue(Key server);
        bool RescueBootIntoImage(Key server, string imageUrl);
        OperatingSystem Connect(Key server);
        bool HasTalleRexServer(Key server);
        string TalleRexServerUrl(Key server);
        IEnumerable<Order> GetOrders();
        Order GetOrder(Key order);
        Cancellation Cancel(Key item, DateTime date, string reason);
        bool Withdraw(Key cancellation);
        bool CanDoSnapshot(Key server);
        IEnumerable<Snapshot> GetSnapshots(Key server);
        Snapshot CreateSnapshot(Key server);
        bool RestoreSnapshot(Key snapshot);
        IEnumerable<Storage> GetStorages();
        Storage GetStorage(Key storage);
        IEnumerable<System.Net.IPAddress> GetIPs();
        System.Net.IPAddress GetIP(Key ip);
        bool SetTrafficWarning(Key ipOrServer, Traffic options);
        bool SetupFirewall(Key ipOrServer, FirewallSetup setup);
        FirewallSetup GetFirewall(Key ipOrServer);

        ServerObject Get(Key item);
        bool Rename(Key item, string name);
        bool Delete(Key item);
    }
    [Flags]
    public enum RebootTypes
    {
        Software, Hardware, Power, Manual,
        // The name TalleRex.EnterpriseServer.Code's providers give the software reboot as their default.
        Soft = Software
    }
}
