/*
 * A root-server provider that fills out the provider interface but performs no operation. Its
 * descriptive properties return constants or null. Every operation throws: GetServers and
 * GetServer throw NotImplementedException, and the rest throw NotSupportedException. Its
 * constructor marks it disabled, so the aggregate Providers set skips it when it fans calls out
 * over enabled providers or concatenates their listings. A call still reaches it through a key
 * whose IsSpecific is false and whose Provider is this instance, because that path calls the key's
 * provider directly without checking Disabled.
 */
using TalleRex.Providers.RootServers;
using System;
using System.Collections.Generic;
using System.Net;
using TalleRex.Extensions;
using TalleRex.EnterpriseServer;

namespace TalleRex.Providers.RootServers
{
    using Base = TalleRex.Core.Common.Providers.Base;

    public class NOCIX : Base.RootServers.IRootServerProvider
    {
        /// <summary>
        /// Constant metadata; Icon and Logo always return null.
        /// </summary>
        public string Currency => "USD";

        public string Description => "RootServer provider located in Kansas City, USA";

        public string Icon => null;

        public string Logo => null;

        public string Name => "NOCIX";

        /// <summary>
        /// Error starts null, and nothing in this class assigns or invokes it. LastError can be set
        /// only from this class or a subclass, and nothing here sets it, so it stays null.
        /// </summary>
        public Action<string> Error { get; set; }

        public string LastError { get; protected set; }

        /// <summary>
        /// This body runs after the Settings property initializer, so Settings already holds an
        /// object here. Setting Disabled makes Providers.Enabled leave this instance out.
        /// </summary>
        public NOCIX() {
            Settings.Disabled = true;
        }

        /// <summary>
        /// The setter is private, so outside code can change fields of this object, such as
        /// Disabled, but cannot swap the object itself.
        /// </summary>
        public Base.RootServers.GlobalSettings Settings { get; private set; } = new Base.RootServers.GlobalSettings();

        /// <summary>
        /// Explicit interface implementation, like GetSnapshots and GetStorages below, so these
        /// three can be called only through an IRootServerProvider reference and not on a NOCIX
        /// variable.
        /// </summary>
        IEnumerable<Base.RootServers.ServerProduct> Base.RootServers.IRootServerProvider.GetProducts(bool SpecialOffers) {
            throw new NotSupportedException();
        }

        public Base.RootServers.ServerProduct GetProduct(Base.RootServers.Key product) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// These two throw NotImplementedException rather than NotSupportedException, so a caller
        /// that catches only NotSupportedException will not catch them.
        /// </summary>
        public IEnumerable<Base.RootServers.Server> GetServers() {
            throw new NotImplementedException();
        }

        public Base.RootServers.Server GetServer(Base.RootServers.Key server) {
            throw new NotImplementedException();
        }

        public bool Start(Base.RootServers.Key server) {
            throw new NotSupportedException();
        }

        public bool Shutdown(Base.RootServers.Key server) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The HARD default and null rescueOS match those in Providers.Reboot; the body throws
        /// before either is used.
        /// </summary>
        public bool Reboot(Base.RootServers.Key server, Base.RootServers.RebootTypes type = Base.RootServers.RebootTypes.HARD, Base.RootServers.Key rescueOS = null) {
            throw new NotSupportedException();
        }

        public bool FactoryReset(Base.RootServers.Key server, Base.RootServers.ServerSetup setup) {
            throw new NotSupportedException();
        }

        public bool OrderServer(Base.RootServers.Key server, Base.RootServers.ServerSetup setup = null) {
            throw new NotSupportedException();
        }

        public bool BootIntoRescue(Base.RootServers.Key server) {
            throw new NotSupportedException();
        }

        public bool IsInRescue(Base.RootServers.Key server) {
            throw new NotSupportedException();
        }

        public bool RescueBootIntoImage(Base.RootServers.Key server, string imageUrl) {
            throw new NotSupportedException();
        }

        public Base.RootServers.OperatingSystem Connect(Base.RootServers.Key server) {
            throw new NotSupportedException();
        }

        public bool HasTalleRexServer(Base.RootServers.Key server) {
            throw new NotSupportedException();
        }

        public string TalleRexServerUrl(Base.RootServers.Key server) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Order and cancellation calls throw as well, so Cancel never returns a Cancellation
        /// object.
        /// </summary>
        public IEnumerable<Base.RootServers.Order> GetOrders() {
            throw new NotSupportedException();
        }

        public Base.RootServers.Order GetOrder(Base.RootServers.Key order) {
            throw new NotSupportedException();
        }

        public Base.RootServers.Cancellation Cancel(Base.RootServers.Key item, DateTime date, string reason) {
            throw new NotSupportedException();
        }

        public bool Withdraw(Base.RootServers.Key cancellation) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This throws instead of returning false, so calling it cannot serve as a test of whether
        /// snapshots are supported.
        /// </summary>
        public bool CanDoSnapshot(Base.RootServers.Key server) {
            throw new NotSupportedException();
        }

        IEnumerable<Base.RootServers.Snapshot> Base.RootServers.IRootServerProvider.GetSnapshots(Base.RootServers.Key server) {
            throw new NotSupportedException();
        }

        public Base.RootServers.Snapshot CreateSnapshot(Base.RootServers.Key server) {
            throw new NotSupportedException();
        }

        public bool RestoreSnapshot(Base.RootServers.Key snapshot) {
            throw new NotSupportedException();
        }

        IEnumerable<Base.RootServers.Storage> Base.RootServers.IRootServerProvider.GetStorages() {
            throw new NotSupportedException();
        }

        public Base.RootServers.Storage GetStorage(Base.RootServers.Key storage) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The network calls throw too; GetIPs is public, unlike the explicit listing members
        /// above.
        /// </summary>
        public IEnumerable<IPAddress> GetIPs() {
            throw new NotSupportedException();
        }

        public IPAddress GetIP(Base.RootServers.Key ip) {
            throw new NotSupportedException();
        }

        public bool SetTrafficWarning(Base.RootServers.Key ipOrServer, Base.RootServers.Traffic options) {
            throw new NotSupportedException();
        }

        public bool SetupFirewall(Base.RootServers.Key ipOrServer, Base.RootServers.FirewallSetup setup) {
            throw new NotSupportedException();
        }

        public Base.RootServers.FirewallSetup GetFirewall(Base.RootServers.Key ipOrServer) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The generic item operations throw like the rest, Delete included.
        /// </summary>
        public Base.RootServers.ServerObject Get(Base.RootServers.Key item) {
            throw new NotSupportedException();
        }

        public bool Rename(Base.RootServers.Key item, string name) {
            throw new NotSupportedException();
        }

        public bool Delete(Base.RootServers.Key item) {
            throw new NotSupportedException();
        }
    }
}
