/*
 * Presents GoDaddy as a root-server provider with fixed identity values (the name, a description
 * and USD as the currency), and it is disabled as soon as it is constructed. Every
 * IRootServerProvider operation throws NotSupportedException, including lookups, power and rescue
 * control, ordering and cancelling, snapshots, storage, IPs and firewall. The exception is thrown
 * before any argument is read. Besides the identity strings, an instance holds only its Settings
 * object, an Error callback slot and LastError. Callers must treat the provider as unusable and
 * not expect false or null results.
 */
using TalleRex.Core.Common.Providers.Base.RootServers;
using System;
using System.Collections.Generic;
using System.Net;
using OperatingSystem = TalleRex.Core.Common.Providers.Base.RootServers.OperatingSystem;

namespace TalleRex.Providers.RootServers
{
    public class GoDaddy : IRootServerProvider
    {
        #region IProvider properties
        public string Currency { get { return "USD"; } }
        public string Description { get { return "RootServer provider located in USA"; } }
        /// <summary>
        /// Null is returned for both images, so display code needs a fallback.
        /// </summary>
        public string Icon { get { return null; } }
        public string Logo { get { return null; } }
        public string Name { get { return "GoDaddy"; } }
        public Action<string> Error { get; set; }
        /// <summary>
        /// Outside code can read LastError but not set it, because the setter is protected.
        /// </summary>
        public string LastError { get; protected set; }
        /// <summary>
        /// The Settings instance exists before the constructor body runs, which the Disabled
        /// assignment relies on. Because the setter is private, the object cannot be swapped from
        /// outside.
        /// </summary>
        public GlobalSettings Settings { get; private set; } = new GlobalSettings();
        #endregion

        public GoDaddy()
        {
            // The provider starts disabled, which lets a host that checks this flag skip it
            // instead of meeting the exceptions below.
            Settings.Disabled = true;
        }

        #region IRootServerProvider Members
        /// <summary>
        /// This explicit implementation can be called only through the interface. With g typed as
        /// GoDaddy, g.GetProducts(false) is a compile error, while
        /// ((IRootServerProvider)g).GetProducts(false) throws at once because the body has no
        /// yield.
        /// </summary>
        IEnumerable<ServerProduct> IRootServerProvider.GetProducts(bool SpecialOffers)
        {
            throw new NotSupportedException();
        }

        public ServerProduct GetProduct(Key product)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unlike in Azure, GetServers is explicit here, so a GoDaddy-typed variable has no public
        /// GetServers.
        /// </summary>
        IEnumerable<Server> IRootServerProvider.GetServers()
        {
            throw new NotSupportedException();
        }

        public Server GetServer(Key server)
        {
            throw new NotSupportedException();
        }

        public bool Start(Key server)
        {
            throw new NotSupportedException();
        }

        public bool Shutdown(Key server)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every argument is ignored, including the defaulted type and rescueOS, so every call
        /// throws the same exception.
        /// </summary>
        public bool Reboot(Key server, RebootTypes type = RebootTypes.SystemReset, Key rescueOS = null)
        {
            throw new NotSupportedException();
        }

        public bool FactoryReset(Key server, ServerSetup setup)
        {
            throw new NotSupportedException();
        }

        public bool OrderServer(Key server, ServerSetup setup = null)
        {
            throw new NotSupportedException();
        }

        public bool BootIntoRescue(Key server)
        {
            throw new NotSupportedException();
        }

        public bool IsInRescue(Key server)
        {
            throw new NotSupportedException();
        }

        public bool RescueBootIntoImage(Key server, string imageUrl)
        {
            throw new NotSupportedException();
        }

        public OperatingSystem Connect(Key server)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Query methods such as this one, IsInRescue and CanDoSnapshot throw rather than answer
        /// false, so a probe needs a try/catch.
        /// </summary>
        public bool HasTalleRexServer(Key server)
        {
            throw new NotSupportedException();
        }

        public string TalleRexServerUrl(Key server)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Order> GetOrders()
        {
            throw new NotSupportedException();
        }

        public Order GetOrder(Key order)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The body throws before looking at date or reason, so a past date or an empty reason
        /// gives NotSupportedException, not a validation error.
        /// </summary>
        public Cancellation Cancel(Key item, DateTime date, string reason)
        {
            throw new NotSupportedException();
        }

        public bool Withdraw(Key cancellation)
        {
            throw new NotSupportedException();
        }

        public bool CanDoSnapshot(Key server)
        {
            throw new NotSupportedException();
        }

        IEnumerable<Snapshot> IRootServerProvider.GetSnapshots(Key server)
        {
            throw new NotSupportedException();
        }

        public Snapshot CreateSnapshot(Key server)
        {
            throw new NotSupportedException();
        }

        public bool RestoreSnapshot(Key snapshot)
        {
            throw new NotSupportedException();
        }

        IEnumerable<Storage> IRootServerProvider.GetStorages()
        {
            throw new NotSupportedException();
        }

        public Storage GetStorage(Key storage)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<IPAddress> GetIPs()
        {
            throw new NotSupportedException();
        }

        public IPAddress GetIP(Key ip)
        {
            throw new NotSupportedException();
        }

        public bool SetTrafficWarning(Key ipOrServer, Traffic options)
        {
            throw new NotSupportedException();
        }

        public bool SetupFirewall(Key ipOrServer, FirewallSetup setup)
        {
            throw new NotSupportedException();
        }

        public FirewallSetup GetFirewall(Key ipOrServer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The generic item operations reject every key by throwing.
        /// </summary>
        public ServerObject Get(Key item)
        {
            throw new NotSupportedException();
        }

        public bool Rename(Key item, string name)
        {
            throw new NotSupportedException();
        }

        public bool Delete(Key item)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
