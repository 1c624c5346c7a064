/*
 * Presents GoDaddy as a root-server provider whose settings are disabled as soon as it is
 * constructed. Its name, description and dollar currency come from constant getters. Every
 * operation, including product and server queries, power and rescue control, orders and
 * cancellations, snapshots, storage, IP, traffic and firewall calls, throws NotSupportedException.
 * Only the descriptive properties, Settings, LastError and the Error callback can be used without
 * an exception.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace TalleRex.EnterpriseServer.Code.RootServers
{
    public class GoDaddy : IRootServerProvider
    {
        /// <summary>
        /// Initialised inline before the constructor runs, so the Disabled assignment below always
        /// finds an object. The getter-only property keeps the same settings object for the
        /// provider's lifetime.
        /// </summary>
        public GlobalSettings Settings { get; } = new GlobalSettings();

        /// <summary>
        /// Setting Disabled here means a new instance starts disabled, whatever the GlobalSettings
        /// default is.
        /// </summary>
        public GoDaddy() { Settings.Disabled = true; }

        public string Currency { get { return "USD"; } }
        public string Description { get { return "RootServer provider located in USA"; } }
        /// <summary>
        /// No icon or logo: both getters return null.
        /// </summary>
        public string Icon { get { return null; } }
        public string Logo { get { return null; } }
        public string Name { get { return "GoDaddy"; } }
        public Action<string> Error { get; set; }
        /// <summary>
        /// Readable by anyone but assignable only from this class or a subclass, because of the
        /// protected setter.
        /// </summary>
        public string LastError { get; protected set; }

        IEnumerable<ServerProduct> IRootServerProvider.GetProducts(bool SpecialOffers) { throw new NotSupportedException(); }
        public ServerProduct GetProduct(Key product) { throw new NotSupportedException(); }

        /// <summary>
        /// Unlike Azure, GetServers is implemented explicitly here, as are GetProducts,
        /// GetSnapshots and GetStorages. These four are reachable only through an
        /// IRootServerProvider reference.
        /// </summary>
        IEnumerable<Server> IRootServerProvider.GetServers() { throw new NotSupportedException(); }
        public Server GetServer(Key server) { throw new NotSupportedException(); }

        public bool Start(Key server) { throw new NotSupportedException(); }
        public bool Shutdown(Key server) { throw new NotSupportedException(); }
        /// <summary>
        /// Optional defaults are bound at the call site from the declaration the caller sees. A
        /// call through the interface gets the interface's values for type and rescueOS.
        /// </summary>
        public bool Reboot(Key server, RebootTypes type = RebootTypes.Graceful, Key rescueOS = null) { throw new NotSupportedException(); }
        public bool FactoryReset(Key server, ServerSetup setup) { throw new NotSupportedException(); }
        /// <summary>
        /// setup may be omitted and then arrives as null; the call throws regardless.
        /// </summary>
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
