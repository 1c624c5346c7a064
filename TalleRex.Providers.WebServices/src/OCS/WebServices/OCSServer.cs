// The "OCSServer" service that TalleRex.Server's OCSServerController creates with `new OCSServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Xml.XPath;
using System.Xml.Serialization;
using TalleRex.Core.Web;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.OCS.WebServices
{
    public class OCSServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.OCS.IOCSServer OCSServerProvider
        {
            get { return (TalleRex.Providers.OCS.IOCSServer)Provider; }
        }

        public string CreateUser(string userUpn, string userDistinguishedName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateUser", ProviderSettings.ProviderName);
                var result = OCSServerProvider.CreateUser(userUpn, userDistinguishedName);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.HostedSolution.OCSUser GetUserGeneralSettings(string instanceId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUserGeneralSettings", ProviderSettings.ProviderName);
                var result = OCSServerProvider.GetUserGeneralSettings(instanceId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUserGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUserGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetUserGeneralSettings(string instanceId, bool enabledForFederation, bool enabledForPublicIMConectivity, bool archiveInternalCommunications, bool archiveFederatedCommunications, bool enabledForEnhancedPresence)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserGeneralSettings", ProviderSettings.ProviderName);
                OCSServerProvider.SetUserGeneralSettings(instanceId, enabledForFederation, enabledForPublicIMConectivity, archiveInternalCommunications, archiveFederatedCommunications, enabledForEnhancedPresence);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserGeneralSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteUser(string instanceId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteUser", ProviderSettings.ProviderName);
                OCSServerProvider.DeleteUser(instanceId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetUserPrimaryUri(string instanceId, string userUpn)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserPrimaryUri", ProviderSettings.ProviderName);
                OCSServerProvider.SetUserPrimaryUri(instanceId, userUpn);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserPrimaryUri", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserPrimaryUri", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
