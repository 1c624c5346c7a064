/*
 * Collects root-server providers from loaded assemblies and presents them as one provider that
 * forwards each call to its members. Assemblies name provider types through
 * RootServerProvidersAttribute, and the static constructor puts one instance of each listed type
 * into the shared All set, both for assemblies already loaded and for those loaded later. Keyed
 * calls go through Do, which either asks the key's own provider or, when the key's IsSpecific is
 * true, tries each enabled provider in set order until one gives a non-null or true answer.
 * Listing calls concatenate the results of all enabled providers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalleRex.Extensions;

namespace TalleRex.Providers.RootServers
{
    using Base = TalleRex.Core.Common.Providers.Base;

    /// <summary>
    /// AllowMultiple lets one assembly carry several of these attributes; LoadAssembly merges the
    /// types from all of them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class RootServerProvidersAttribute : Attribute
    {
        /// <summary>
        /// Each listed type needs a public parameterless constructor for Activator.CreateInstance.
        /// The as-cast turns a type that does not implement IRootServerProvider into null.
        /// </summary>
        public Type[] Providers;
        public RootServerProvidersAttribute (params Type[] providers) {
            Providers = providers;
        }
    }

    public class Providers : HashSet<Base.RootServers.IRootServerProvider>, Base.RootServers.IRootServerProvider
    {
        public string Currency => "USD";

        public string Description => "RootServer Providers";

        public string Icon => null;

        public string Logo => null;

        /// <summary>
        /// A new GlobalSettings is built on every read, so any value written to the returned object
        /// is lost.
        /// </summary>
        public Base.RootServers.GlobalSettings Settings => new Base.RootServers.GlobalSettings();

        public static Providers All { get; private set; }


        #region GlobalProviders

        /// <summary>
        /// All must exist before the handler is attached or the scan begins, because LoadAssembly
        /// adds to it. The handler is attached first so that assemblies loading during the scan are
        /// also handled. The scan skips dynamic assemblies; the handler does not.
        /// </summary>
        static Providers() {
            All = new Providers();
            AppDomain.CurrentDomain.AssemblyLoad += (object sender, AssemblyLoadEventArgs args) => {
                LoadAssembly(args.LoadedAssembly);
            };
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)) {
                LoadAssembly(a);
            }
        }

        /// <summary>
        /// Filters this instance's own providers and is evaluated again on every
        /// enumeration. Settings.Disabled set at run time takes effect on the next call.
        /// </summary>
        public IEnumerable<Base.RootServers.IRootServerProvider> Enabled => this.Where(p => !p.Settings.Disabled);

        /// <summary>
        /// Each call creates fresh instances and so runs their constructors; NOCIX, for example,
        /// marks itself disabled this way.
        /// </summary>
        private static void LoadAssembly (Assembly a) {
            foreach (var provider in a.GetCustomAttributes<RootServerProvidersAttribute>().SelectMany(attr => attr.Providers).Select(p => Activator.CreateInstance(p) as Base.RootServers.IRootServerProvider)) {
                All.Add(provider);
            }
        }

        #endregion

        /// <summary>
        /// Only this constructor gives Error a handler, which records the message in LastError. All
        /// is built with it; a set built by the other constructor keeps Error null.
        /// </summary>
        public Providers() {
            Error = (string err) => {
                LastError = err;
            };
        }

        public Providers (IEnumerable<Base.RootServers.IRootServerProvider> set) {
            set.Each((p) => Add(p));
        }


        public string LastError { get; private set; }

        public Action<string> Error { get; set; }

        /// <summary>
        /// Reading Name on the aggregate throws.
        /// </summary>
        public string Name => throw new NotImplementedException();


        /// <summary>
        /// Example: enabled providers A and B, and a key with IsSpecific true. A returns null and B
        /// returns an object, so B's object is returned and no later provider is asked. If no
        /// provider answers, the result is null, and an exception from any provider ends the loop.
        /// With IsSpecific false, only id.Provider is called, whether or not it is enabled.
        /// </summary>
        public T Do<T> (Base.RootServers.Key id, Func<Base.RootServers.IRootServerProvider, T> func) where T : class{
            if (id.IsSpecific) {
                foreach (var p in Enabled) {
                    var v = func(p);
                    if (v != null) return v;
                }
                return null;
            } else
                return func(id.Provider);
        }
        /// <summary>
        /// The same search for bool results: the first provider to return true ends it. False means
        /// every enabled provider returned false or no provider is enabled.
        /// </summary>
        public bool Do (Base.RootServers.Key id, Func<Base.RootServers.IRootServerProvider, bool> func) {
            if (id.IsSpecific) {
                foreach (var p in Enabled) {
                    if (func(p))
                        return true;
                }
                return false;
            }
            else
                return func(id.Provider);
        }
        /// <summary>
        /// SelectMany is lazy, so providers are queried only when the result is enumerated, and
        /// again on each new enumeration.
        /// </summary>
        public IEnumerable<T> Do<T>(Func<Base.RootServers.IRootServerProvider, IEnumerable<T>> func) =>
            Enabled.SelectMany(p => func(p));

        /// <summary>
        /// Explicit implementation, reachable only through an IRootServerProvider reference; the
        /// same holds for GetServers, GetSnapshots and GetStorages.
        /// </summary>
        IEnumerable<Base.RootServers.ServerProduct> Base.RootServers.IRootServerProvider.GetProducts(bool SpecialOffers) => Do(p => p.GetProducts(SpecialOffers));

        public Base.RootServers.ServerProduct GetProduct(Base.RootServers.Key product) => Do(product, p => p.GetProduct(product));

        IEnumerable<Base.RootServers.Server> Base.RootServers.IRootServerProvider.GetServers() => Do(p => p.GetServers());

        public Base.RootServers.Server GetServer(Base.RootServers.Key server) => Do(server, p => p.GetServer(server));

        public bool Start(Base.RootServers.Key server) => Do(server, p => p.Start(server));
        public bool Shutdown(Base.RootServers.Key server) => Do(server, p => p.Shutdown(server));
        /// <summary>
        /// type and rescueOS are passed unchanged to each provider that is tried.
        /// </summary>
        public bool Reboot(Base.RootServers.Key server, Base.RootServers.RebootTypes type = Base.RootServers.RebootTypes.HARD, Base.RootServers.Key rescueOS = null) => Do(server, p => p.Reboot(server, type, rescueOS));

        public bool FactoryReset(Base.RootServers.Key server, Base.RootServers.ServerSetup setup) => Do(server, p => p.FactoryReset(server, setup));

        public bool OrderServer(Base.RootServers.Key server, Base.RootServers.ServerSetup setup = null) => Do(server, p => p.OrderServer(server, setup));

        public bool BootIntoRescue(Base.RootServers.Key server) => Do(server, p => p.BootIntoRescue(server));

        public bool IsInRescue(Base.RootServers.Key server) => Do(server, p => p.IsInRescue(server));

        public bool RescueBootIntoImage(Base.RootServers.Key server, string imageUrl) => Do(server, p => p.RescueBootIntoImage(server, imageUrl));

        public Base.RootServers.OperatingSystem Connect(Base.RootServers.Key server) => Do(server, p => p.Connect(server));

        public bool HasTalleRexServer(Base.RootServers.Key server) => Do(server, p => p.HasTalleRexServer(server));

        public string TalleRexServerUrl(Base.RootServers.Key server) => Do(server, p => p.TalleRexServerUrl(server));

        public IEnumerable<Base.RootServers.Order> GetOrders() => Do(p => p.GetOrders());

        public Base.RootServers.Order GetOrder(Base.RootServers.Key order) => Do(order, p => p.GetOrder(order));

        public Base.RootServers.Cancellation Cancel(Base.RootServers.Key item, DateTime date, string reason) => Do(item, p => p.Cancel(item, date, reason));

        public bool Withdraw(Base.RootServers.Key cancellation) => Do(cancellation, p => p.Withdraw(cancellation));

        public bool CanDoSnapshot(Base.RootServers.Key server) => Do(server, p => p.CanDoSnapshot(server));

        /// <summary>
        /// This uses the keyed search with IEnumerable as T, so the first provider that returns any
        /// non-null sequence, even an empty one, ends the search.
        /// </summary>
        IEnumerable<Base.RootServers.Snapshot> Base.RootServers.IRootServerProvider.GetSnapshots(Base.RootServers.Key server) => Do(server, p => p.GetSnapshots(server));

        public Base.RootServers.Snapshot CreateSnapshot(Base.RootServers.Key server) => Do(server, p => p.CreateSnapshot(server));

        public bool RestoreSnapshot(Base.RootServers.Key snapshot) => Do(snapshot, p => p.RestoreSnapshot(snapshot));

        IEnumerable<Base.RootServers.Storage> Base.RootServers.IRootServerProvider.GetStorages() => Do(p => p.GetStorages());

        public Base.RootServers.Storage GetStorage(Base.RootServers.Key storage) => Do(storage, p => p.GetStorage(storage));

        public IEnumerable<System.Net.IPAddress> GetIPs() => Do(p => p.GetIPs());

        public System.Net.IPAddress GetIP(Base.RootServers.Key ip) => Do(ip, p => p.GetIP(ip));

        public bool SetTrafficWarning(Base.RootServers.Key ipOrServer, Base.RootServers.Traffic options) => Do(ipOrServer, p => p.SetTrafficWarning(ipOrServer, options));

        public bool SetupFirewall(Base.RootServers.Key ipOrServer, Base.RootServers.FirewallSetup setup) => Do(ipOrServer, p => p.SetupFirewall(ipOrServer, setup));

        public Base.RootServers.FirewallSetup GetFirewall(Base.RootServers.Key ipOrServer) => Do(ipOrServer, p => p.GetFirewall(ipOrServer));

        public Base.RootServers.ServerObject Get(Base.RootServers.Key item) => Do(item, p => p.Get(item));

        public bool Rename(Base.RootServers.Key item, string name) => Do(item, p => p.Rename(item, name));

        public bool Delete(Base.RootServers.Key item) => Do(item, p => p.Delete(item));
    }

}
