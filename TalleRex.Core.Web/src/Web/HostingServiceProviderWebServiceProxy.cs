/*
 * Base for proxies that pass work to a hosting service provider. The Settings header carries raw
 * settings, from which both settings views are built on first use. Provider creates the configured
 * provider type once and hands it both views.
 */
using System;
using TalleRex.Providers;
using TalleRex.Providers.Common;

namespace TalleRex.Core.Web {
	public abstract class HostingServiceProviderWebServiceProxy : ServiceProxy, IRemoteServerProxy, IRemoteServerProxyConfiguration, IServiceProxyConfiguration {
		public RemoteServerSettings ServerSettings {
			get {
				// Built once from Settings.Settings; assigning a new Settings later does not
				// rebuild this cached view.
				if (serverSettings == null)
					serverSettings = new RemoteServerSettings(this.Settings.Settings);
				return serverSettings;
			}
		}

		public ServiceProviderSettings ProviderSettings {
			get {
				if (providerSettings == null)
					providerSettings = new ServiceProviderSettings(this.Settings.Settings);
				return providerSettings;
			}
		}
		public virtual ServiceProviderSettingsSoapHeader Settings { get; set; } = new ServiceProviderSettingsSoapHeader();

		protected IHostingServiceProvider Provider {
			get {
				if (provider == null) {
					// An unresolved type name gives null here, so Activator throws inside the try;
					// any creation or cast failure reaches the caller wrapped with the provider
					// name and type.
					var providerType = Type.GetType(ProviderSettings.ProviderType);

					try {
						provider = (IHostingServiceProvider)Activator.CreateInstance(providerType);
						((HostingServiceProviderBase)provider).ServerSettings = ServerSettings;
						((HostingServiceProviderBase)provider).ProviderSettings = ProviderSettings;
					}
					catch (Exception ex) {
						throw new Exception(string.Format("Can not create '{0}' provider instance with '{1}' type", ProviderSettings.ProviderName, ProviderSettings.ProviderType), ex);
					}
				}

				return provider;
			}
		}

		private RemoteServerSettings serverSettings;
		private ServiceProviderSettings providerSettings;
		private IHostingServiceProvider provider;
	}
}
