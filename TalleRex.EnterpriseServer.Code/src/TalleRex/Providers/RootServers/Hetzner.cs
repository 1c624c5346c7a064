/*
 * Presents Hetzner as a root server provider priced in euros, with a fixed name and description,
 * no icon or logo, and a settings object the constructor marks as disabled. Every member of the
 * IRootServerProvider contract throws NotSupportedException without using its arguments or the API
 * base address. Because the Disabled flag is the only sign of this before a call fails, code
 * iterating over providers should skip this instance or catch that exception.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace TalleRex.Providers.RootServers
{
    public class Hetzner : IRootServerProvider
    {
        /// <summary>
        /// Base HTTPS address of the provider's web service; a const without modifier is private,
        /// so only this class can see it.
        /// </summary>
        const string ApiUrl = "https://robot-ws.your-server.de";

        /// <summary>
        /// ISO 4217 code for euros, unlike the dollar-priced providers.
        /// </summary>
        public string Currency => "EUR";
        public string Description => "RootServer provider located in Munich, Germany";
        /// <summary>
        /// Icon and Logo return null, so no image is available for display.
        /// </summary>
        public string Icon => null;
        public string Logo => null;
        public string Name => "Hetzner";

        public Action<string> Error { get; set; }
        /// <summary>
        /// The protected setter restricts writing the message to this class and subclasses.
        /// </summary>
        public string LastError { get; protected set; }
        /// <summary>
        /// The initializer builds the object before the constructor runs, which lets the
        /// constructor set Disabled; the private setter keeps the instance from being replaced from
        /// outside.
        /// </summary>
        public GlobalSettings Settings { get; private set; } = new GlobalSettings();

        public Hetzner()
        {
            // Disabled at construction, consistent with every operation throwing.
            Settings.Disabled = true;
        }

        /// <summary>
        /// GetProducts, GetServers, GetSnapshots and GetStorages are explicit interface
        /// implementations, reachable only through an IRootServerProvider reference.
        /// </summary>
        IEnumerable<ServerProduct> IRootServerProvider.GetProducts(bool SpecialOffers)
        {
            throw new NotSupportedException();
        }

        public ServerProduct GetProduct(Key product)
        {
            throw new NotSupportedException();
        }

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
        /// These defaults are used only when calling on the Hetzner type; an interface call takes
        /// the interface's defaults. The call throws regardless of type or rescueOS.
        /// </summary>
        public bool Reboot(Key server, RebootTypes type = RebootTypes.Soft, Key rescueOS = null)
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

        /// <summary>
        /// The image URL is never read, since the method throws at once.
        /// </summary>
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

        /// <summary>
        /// Throws before the date or reason is considered, so no cancellation is created.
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
        /// Get, Rename and Delete accept any item key and throw like the typed lookups.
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
    }
}
