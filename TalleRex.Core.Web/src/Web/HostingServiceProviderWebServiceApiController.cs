/*
 * Base for Web API controllers that forward calls to a hosting service provider whose concrete
 * type is named in settings. The settings come from a header object taken from
 * ServiceProviderSettingsHeader.Current when the controller is constructed, with an empty header
 * as fallback. Server and provider settings are parsed from it on first use and cached per
 * controller instance. Provider instantiates the configured type by reflection on first access and
 * hands it both settings objects.
 */
using System;
using System.Web.Http;
using TalleRex.Providers;

namespace TalleRex.Core.Web
{
    public abstract class HostingServiceProviderWebServiceApiController : ApiController
    {
        private RemoteServerSettings serverSettings;
        private ServiceProviderSettings providerSettings;
        private IHostingServiceProvider provider;

        /// <summary>
        /// Creates new instance of serice provider if requried
        /// </summary>
        protected IHostingServiceProvider Provider
        {
            get
            {
                if (provider == null)
                {
                    // provider is not created yet, create it
                    Type type = Type.GetType(ProviderSettings.ProviderType);
                    try
                    {
                        // Type.GetType returns null for a name it cannot resolve, which makes
                        // CreateInstance throw here. That case, a failing constructor and a type
                        // that is not a HostingServiceProviderBase all surface as the wrapped
                        // exception naming the provider and its type.
                        provider = (IHostingServiceProvider)Activator.CreateInstance(type);
                        ((HostingServiceProviderBase)provider).ServerSettings = ServerSettings;
                        ((HostingServiceProviderBase)provider).ProviderSettings = ProviderSettings;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(
                            String.Format("Can not create '{0}' provider instance with '{1}' type",
                                ProviderSettings.ProviderName, ProviderSettings.ProviderType)
                            , ex);
                    }
                }
                return provider;
            }
        }

        protected RemoteServerSettings ServerSettings
        {
            get
            {
                if (serverSettings == null)
                    serverSettings = new RemoteServerSettings(settings.Settings);

                return serverSettings;
            }
        }

        protected ServiceProviderSettings ProviderSettings
        {
            get
            {
                if (providerSettings == null)
                    providerSettings = new ServiceProviderSettings(settings.Settings);

                return providerSettings;
            }
        }

        /// <summary>
        /// Initialized per controller instance, so each controller reads the header that is current
        /// at its construction.
        /// </summary>
        public ServiceProviderSettingsSoapHeader settings = ServiceProviderSettingsHeader.Current ?? new ServiceProviderSettingsSoapHeader();
    }
}
