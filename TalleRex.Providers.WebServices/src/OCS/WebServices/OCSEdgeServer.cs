// The "OCSEdgeServer" service that TalleRex.Server's OCSEdgeServerController creates with `new OCSEdgeServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Core.Web;
using TalleRex.Core;

namespace TalleRex.Providers.OCS.WebServices
{
    public class OCSEdgeServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.OCS.IOCSEdgeServer OCSEdgeServerProvider
        {
            get { return (TalleRex.Providers.OCS.IOCSEdgeServer)Provider; }
        }

        public void AddDomain(string domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddDomain", ProviderSettings.ProviderName);
                OCSEdgeServerProvider.AddDomain(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' AddDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteDomain(string domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDomain", ProviderSettings.ProviderName);
                OCSEdgeServerProvider.DeleteDomain(domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
