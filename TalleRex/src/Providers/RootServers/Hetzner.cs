/*
 * Presents Hetzner as a root-server provider with fixed identity values (the name, a description
 * and EUR as the currency). It carries a constant web-service address and is disabled on
 * construction. Every IRootServerProvider operation throws NotSupportedException, and no argument
 * is inspected first. This covers catalogue and server queries, power and rescue handling, orders
 * and cancellations, snapshots, storage, IP, traffic and firewall settings, and generic item
 * access. Per-instance state is limited to Settings, the Error callback and LastError. A host
 * should honour Settings.Disabled or be ready to catch the exception from any call.
 */
using System;
using System.Collections.Generic;
using System.Net;
using TalleRex.Core.Common.Providers.Base.RootServers;
using OperatingSystem = TalleRex.Core.Common.Providers.Base.RootServers.OperatingSystem;

namespace TalleRex.Providers.RootServers
{
    public class Hetzner : IRootServerProvider
    {
        #region IProvider properties
        /// <summary>
        /// The ISO 4217 code differs from the two USD providers, so a caller comparing prices
        /// across providers cannot assume one currency.
        /// </summary>
        public string Currency { get { return "EUR"; } }
        public string Description { get { return "RootServer provider located in Munich, Germany"; } }
        /// <summary>
        /// Both image properties return null, so display code needs a fallback.
        /// </summary>
        public string Icon { get { return null; } }
        public string Logo { get { return null; } }
        public string Name { get { return "Hetzner"; } }
        public Action<string> Error { get; set; }
        /// <summary>
        /// The protected setter lets only this class or a subclass write LastError; callers can
        /// only read it.
        /// </summary>
        public string LastError { get; protected set; }
        /// <summary>
        /// The initializer creates Settings before the constructor body runs, so setting Disabled
        /// there is safe from null. The private setter fixes this object for the instance's
        /// lifetime.
        /// </summary>
        public GlobalSettings Settings { get; private set; } = new GlobalSettings();
        #endregion

        /// <summary>
        /// As a const, the value is fixed at compile time and cannot be changed per instance or
        /// through Settings.
        /// </summary>
        private const string ApiUrl = "https://robot-ws.your-server.de";

        public Hetzner()
        {
            // The provider begins disabled, so a host that reads this flag does not call members
            // that would throw.
            Settings.Disabled = true;
        }

        #region IRootServerProvider Members
        /// <summary>
        /// This explicit implementation is reachable only through an IRootServerProvider reference:
        /// new Hetzner().GetProducts(true) does not compile. Since the body has no yield, a call
        /// through the interface throws immediately rather than when iteration starts.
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
        /// GetServers is explicit here, as in GoDaddy and unlike Azure, so it needs the interface
        /// cast.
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
        /// The optional parameters are bound by the caller, but none are read; a null rescueOS
        /// changes nothing.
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

        public Cancellation Cancel(Key item, DateTime date, string reason)
        {
            throw new NotSupportedException();
        }

        public bool Withdraw(Key cancellation)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method throws instead of returning false, so callers must use a try/catch to learn
        /// that snapshots are unavailable.
        /// </summary>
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

        /// <summary>
        /// Traffic and firewall calls throw whatever key or options they get, including null.
        /// </summary>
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
