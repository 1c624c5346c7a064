/*
 * Presents NOCIX as a root-server provider with US dollar pricing, disabled as soon as it is
 * constructed. Constant getters supply its display name, description and currency. Every
 * operation, covering products, servers, power and rescue control, orders, cancellations,
 * snapshots, storage, IPs, traffic warnings, firewalls and item renaming or deletion, throws
 * NotSupportedException. Only the descriptive properties, Settings, LastError and the Error
 * callback can be used without an exception.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace TalleRex.EnterpriseServer.Code.RootServers
{
    public class Nocix : IRootServerProvider
    {
        /// <summary>
        /// The initializer runs ahead of the constructor body, so Settings exists when Disabled is
        /// set below. Without a setter, the settings object stays the same for the whole instance.
        /// </summary>
        public GlobalSettings Settings { get; } = new GlobalSettings();

        public Nocix() { Settings.Disabled = true; }

        public string Currency { get { return "USD"; } }
        public string Description { get { return "RootServer provider located in Kansas City, USA"; } }
        /// <summary>
        /// Neither an icon nor a logo is supplied; both return null.
        /// </summary>
        public string Icon { get { return null; } }
        public string Logo { get { return null; } }
        /// <summary>
        /// The display name is all upper case and so differs in case from the class name Nocix;
        /// code matching by Name must use this exact string.
        /// </summary>
        public string Name { get { return "NOCIX"; } }
        public Action<string> Error { get; set; }
        /// <summary>
        /// The protected setter limits writing to this class and its subclasses.
        /// </summary>
        public string LastError { get; protected set; }

        IEnumerable<ServerProduct> IRootServerProvider.GetProducts(bool SpecialOffers) { throw new NotSupportedException(); }
        public ServerProduct GetProduct(Key product) { throw new NotSupportedException(); }

        /// <summary>
        /// GetServers is public here, but GetProducts, GetSnapshots and GetStorages are explicit
        /// interface members reachable only through IRootServerProvider.
        /// </summary>
        public IEnumerable<Server> GetServers() { throw new NotSupportedException(); }
        public Server GetServer(Key server) { throw new NotSupportedException(); }

        public bool Start(Key server) { throw new NotSupportedException(); }
        public bool Shutdown(Key server) { throw new NotSupportedException(); }
        /// <summary>
        /// Defaults are resolved at the call site from whichever declaration the caller uses, so
        /// the interface's defaults apply to calls made through IRootServerProvider.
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
