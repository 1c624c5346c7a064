/*
 * Presents Hetzner as a root-server provider billed in euros, disabled by its constructor. It
 * keeps a base web-service address as a private constant. Name, description and currency come from
 * constant getters. Every operation, from querying products, servers and orders through power,
 * rescue and reset actions, snapshots, storage and IP handling to firewall setup, renaming and
 * deleting, throws NotSupportedException. Only the descriptive properties, Settings, LastError and
 * the Error callback work without an exception.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace TalleRex.EnterpriseServer.Code.RootServers
{
    public class Hetzner : IRootServerProvider
    {
        /// <summary>
        /// Private compile-time constant holding a base URL; being const, it cannot be changed at
        /// run time or by configuration.
        /// </summary>
        private const string ApiUrl = "https://robot-ws.your-server.de";
        /// <summary>
        /// Created by the initializer before the constructor body runs, so the Disabled assignment
        /// is safe from a null object. It has no setter, so callers can change only its members.
        /// </summary>
        public GlobalSettings Settings { get; } = new GlobalSettings();

        public Hetzner() { Settings.Disabled = true; }

        /// <summary>
        /// Currency code is EUR here, while the other providers in this namespace return USD.
        /// </summary>
        public string Currency { get { return "EUR"; } }
        public string Description { get { return "RootServer provider located in Munich, Germany"; } }
        /// <summary>
        /// Both image properties return null.
        /// </summary>
        public string Icon { get { return null; } }
        public string Logo { get { return null; } }
        public string Name { get { return "Hetzner"; } }
        public Action<string> Error { get; set; }
        /// <summary>
        /// Only this class or a subclass can assign LastError, since its setter is protected.
        /// </summary>
        public string LastError { get; protected set; }

        IEnumerable<ServerProduct> IRootServerProvider.GetProducts(bool SpecialOffers) { throw new NotSupportedException(); }
        public ServerProduct GetProduct(Key product) { throw new NotSupportedException(); }

        /// <summary>
        /// Explicit interface member, as are GetProducts, GetSnapshots and GetStorages; none of
        /// them can be called on a variable typed as Hetzner.
        /// </summary>
        IEnumerable<Server> IRootServerProvider.GetServers() { throw new NotSupportedException(); }
        public Server GetServer(Key server) { throw new NotSupportedException(); }

        public bool Start(Key server) { throw new NotSupportedException(); }
        public bool Shutdown(Key server) { throw new NotSupportedException(); }
        /// <summary>
        /// The defaults for type and rescueOS apply only when the caller compiles against this
        /// class; through IRootServerProvider, the interface's defaults are used.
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
