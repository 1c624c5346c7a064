/*
 * Presents Azure as a root-server provider with fixed identity values (the name, a description and
 * USD as the currency), and it starts out disabled. Every IRootServerProvider operation throws
 * NotSupportedException whatever its arguments. This covers product and server lookup, power
 * control, rescue boot, orders, snapshots, storage, IPs and firewall, so no call changes any
 * state. The only per-instance state is the Settings object and the Error and LastError members. A
 * host should check Settings.Disabled, or catch NotSupportedException, before using it.
 */
using TalleRex.Core.Common.Providers.Base.RootServers;
using System;
using System.Collections.Generic;
using System.Net;
using OperatingSystem = TalleRex.Core.Common.Providers.Base.RootServers.OperatingSystem;

namespace TalleRex.Providers.RootServers
{
    public class Azure : IRootServerProvider
    {
        #region IProvider properties
        public string Currency { get { return "USD"; } }
        public string Description { get { return "Azure from Microsoft"; } }
        /// <summary>
        /// Icon and Logo both return null, so any code that shows them must handle a missing image.
        /// </summary>
        public string Icon { get { return null; } }
        public string Logo { get { return null; } }
        public string Name { get { return "Azure"; } }
        /// <summary>
        /// A host may assign this callback. LastError has a protected setter, so outside code can
        /// read it but only this class or a subclass can write it.
        /// </summary>
        public Action<string> Error { get; set; }
        public string LastError { get; protected set; }
        /// <summary>
        /// The initializer runs before the constructor body, so the constructor can set Disabled
        /// without a null check. The private setter keeps this one object for the life of the
        /// instance.
        /// </summary>
        public GlobalSettings Settings { get; private set; } = new GlobalSettings();
        #endregion

        public Azure()
        {
            // The provider is disabled from the moment it exists, so a host that honours the flag
            // never routes calls to a provider whose every operation throws.
            Settings.Disabled = true;
        }

        #region IRootServerProvider Members
        /// <summary>
        /// This is an explicit interface implementation, so it is reachable only through an
        /// IRootServerProvider reference. new Azure().GetProducts(true) does not compile, while
        /// ((IRootServerProvider)new Azure()).GetProducts(true) compiles and throws. There is no
        /// yield, so the exception comes at the call itself, not on first enumeration.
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
        /// Unlike GetProducts, this method is public, so it can be called on an Azure-typed
        /// variable directly. It still throws immediately.
        /// </summary>
        public IEnumerable<Server> GetServers()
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
        /// Default arguments are filled in at the call site, but the body reads none of them. Any
        /// reboot type, a null rescueOS or a null server all end in the same NotSupportedException.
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
        /// This capability check throws instead of returning false, so code that probes for
        /// snapshot support must catch the exception rather than test the result.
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
        /// Get, Rename and Delete throw as well, so no item key of any kind is accepted.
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
