/*
 * Presents Azure as a root-server provider that reports a name, a description and a currency but
 * is switched off from the start. The constructor marks its settings as disabled, and every
 * operation, from listing products and servers through reboots, orders, snapshots, storages, IPs
 * and firewalls to renaming and deleting, throws NotSupportedException. Only the descriptive
 * properties, Settings, LastError and the Error callback can be read or set without an exception.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace TalleRex.EnterpriseServer.Code.RootServers
{
    public class Azure : IRootServerProvider
    {
        /// <summary>
        /// The property initializer runs before the constructor body, so Settings is already
        /// non-null when the constructor sets Disabled. With no setter, the object itself cannot be
        /// replaced, though its members, such as Disabled, can still be set.
        /// </summary>
        public GlobalSettings Settings { get; } = new GlobalSettings();

        public Azure() { Settings.Disabled = true; }

        /// <summary>
        /// Fixed three-letter currency code, returned as a constant and never looked up.
        /// </summary>
        public string Currency { get { return "USD"; } }
        public string Description { get { return "Azure from Microsoft"; } }
        /// <summary>
        /// Icon and Logo both return null, so this provider supplies no image.
        /// </summary>
        public string Icon { get { return null; } }
        public string Logo { get { return null; } }
        public string Name { get { return "Azure"; } }
        public Action<string> Error { get; set; }
        /// <summary>
        /// The protected setter means only this class or a subclass can record an error message;
        /// outside code can only read it.
        /// </summary>
        public string LastError { get; protected set; }

        /// <summary>
        /// Implemented explicitly, so GetProducts, like GetSnapshots and GetStorages below, can be
        /// called only through an IRootServerProvider reference, not on a variable typed as Azure.
        /// </summary>
        IEnumerable<ServerProduct> IRootServerProvider.GetProducts(bool SpecialOffers) { throw new NotSupportedException(); }
        public ServerProduct GetProduct(Key product) { throw new NotSupportedException(); }

        public IEnumerable<Server> GetServers() { throw new NotSupportedException(); }
        public Server GetServer(Key server) { throw new NotSupportedException(); }

        public bool Start(Key server) { throw new NotSupportedException(); }
        public bool Shutdown(Key server) { throw new NotSupportedException(); }
        /// <summary>
        /// Default values for type and rescueOS come from the declaration the caller compiles
        /// against. A call through IRootServerProvider therefore uses the interface's defaults, not
        /// these.
        /// </summary>
        public bool Reboot(Key server, RebootTypes type = RebootTypes.Graceful, Key rescueOS = null) { throw new NotSupportedException(); }
        public bool FactoryReset(Key server, ServerSetup setup) { throw new NotSupportedException(); }
        public bool OrderServer(Key server, ServerSetup setup = null) { throw new NotSupportedException(); }

        public bool BootIntoRescue(Key server) { throw new NotSupportedException(); }
        public bool IsInRescue(Key server) { throw new NotSupportedException(); }
        public bool RescueBootIntoImage(Key server, string imageUrl) { throw new NotSupportedException(); }
        public OperatingSystem Connect(Key server) { throw new NotSupportedException(); }

        public bool HasTalleRexServer(Key server) { throw new NotSupportedException(); }
        public string TalleRexServerUrl(Key server) { throw new NotSupportedException(); }

        public IEnumerable<Order> GetOrders() { throw new NotSupportedException(); }
        public Order GetOrder(Key order) { throw new NotSupportedException(); }
        public Cancellation Cancel(Key item, DateTime date, string reason) { throw new NotSupportedException(); }
        public bool Withdraw(Key cancellation) { throw new NotSupportedException(); }

        public bool CanDoSnapshot(Key server) { throw new NotSupportedException(); }

        IEnumerable<Snapshot> IRootServerProvider.GetSnapshots(Key server) { throw new NotSupportedException(); }
        public Snapshot CreateSnapshot(Key server) { throw new NotSupportedException(); }
        public bool RestoreSnapshot(Key snapshot) { throw new NotSupportedException(); }

        IEnumerable<Storage> IRootServerProvider.GetStorages() { throw new NotSupportedException(); }
        public Storage GetStorage(Key storage) { throw new NotSupportedException(); }

        public IEnumerable<IPAddress> GetIPs() { throw new NotSupportedException(); }
        public IPAddress GetIP(Key ip) { throw new NotSupportedException(); }
        public bool SetTrafficWarning(Key ipOrServer, Traffic options) { throw new NotSupportedException(); }

        public bool SetupFirewall(Key ipOrServer, FirewallSetup setup) { throw new NotSupportedException(); }
        public FirewallSetup GetFirewall(Key ipOrServer) { throw new NotSupportedException(); }
        public ServerObject Get(Key item) { throw new NotSupportedException(); }
        public bool Rename(Key item, string name) { throw new NotSupportedException(); }
        public bool Delete(Key item) { throw new NotSupportedException(); }
    }
}
