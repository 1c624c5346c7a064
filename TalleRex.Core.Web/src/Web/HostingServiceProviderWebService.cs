// Base of the server agent's service classes (TalleRex.Providers.WebServices's and those TalleRex.Server's controllers create): builds the provider named in
// the call's settings, as HostingServiceProviderWebServiceApiController does for Web API controllers.
// The settings come from the "Settings" SOAP header on the ASMX path, and from the
// settings header of the Web API call (ServiceProviderSettingsHeader) when the service is created by a controller.
using System;
using System.Web.Services;
using TalleRex.Core.Web;

namespace TalleRex.Providers
{
    public abstract class HostingServiceProviderWebService : WebService
    {
        private RemoteServerSettings serverSettings;
        private ServiceProviderSettings providerSettings;
        private IHostingServiceProvider provider;

        public ServiceProviderSettingsSoapHeader Settings = ServiceProviderSettingsHeader.Current ?? new ServiceProviderSettingsSoapHeader();

        protected IHostingServiceProvider Provider
        {
            get
            {
                if (provider == null)
                {
                    Type type = Type.GetType(ProviderSettings.ProviderType);
                    try
                    {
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
                    serverSettings = new RemoteServerSettings(Settings.Settings);
                return serverSettings;
            }
        }

        public ServiceProviderSettings ProviderSettings
        {
            get
            {
                if (providerSettings == null)
                    providerSettings = new ServiceProviderSettings(Settings.Settings);
                return providerSettings;
            }
        }
    }
}
