/*
 * Manages OCS users through a remote service. Creating a user takes the UPN and distinguished name
 * and returns the service's string reply. Reading settings, changing settings, setting the primary
 * URI and deleting a user are all addressed by an instance id. Each call runs synchronously and
 * turns an unsuccessful result into an Exception with the returned error text. The void methods
 * ignore any response data.
 */
using TalleRex.Providers.HostedSolution;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using System;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class OCSServer : ServiceProxy
    {
        #region User

        /// <summary>
        /// Sends the UPN and distinguished name together as one anonymous body and returns the
        /// response string unchanged.
        /// </summary>
        public string CreateUser(string userUpn, string userDistinguishedName)
        {
            var returnValue = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.OCSServerCreateUser, new
            {
                userUpn,
                userDistinguishedName
            }));

            if (!returnValue.IsSuccess) throw new Exception(returnValue.Error);

            return returnValue.Data;
        }

        public OCSUser GetUserGeneralSettings(string instanceId)
        {
            // The instance id goes into the endpoint address rather than into a body, and the
            // reply is read as an OCSUser.
            var returnValue = AsyncHelpers.RunSync(() => SendGetRequestAsync<OCSUser>(EnviromentHelper.GetUserGeneralSettings(instanceId)));

            if (!returnValue.IsSuccess) throw new Exception(returnValue.Error);

            return returnValue.Data;
        }

        public void SetUserGeneralSettings(string instanceId, bool enabledForFederation, bool enabledForPublicIMConectivity,
            bool archiveInternalCommunications, bool archiveFederatedCommunications, bool enabledForEnhancedPresence)
        {
            // All five flags are always posted together with the instance id, so a call cannot
            // leave any of them out.
            var returnValue = AsyncHelpers.RunSync(() => 
            SendPostRequestAsync(EnviromentHelper.SetUserGeneralSettings, new
            {
                instanceId,
                enabledForFederation,
                enabledForPublicIMConectivity,
                archiveInternalCommunications,
                archiveFederatedCommunications,
                enabledForEnhancedPresence
            }));

            if (!returnValue.IsSuccess) throw new Exception(returnValue.Error);
        }


        public void DeleteUser(string instanceId)
        {
            var returnValue = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.OCSServerDeleteUser(instanceId)));

            if (!returnValue.IsSuccess) throw new Exception(returnValue.Error);
        }

        #endregion

        public void SetUserPrimaryUri(string instanceId, string userUpn)
        {
            var returnValue = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetUserPrimaryUri, new
            {
                instanceId,
                userUpn
            }));

            if (!returnValue.IsSuccess) throw new Exception(returnValue.Error);
        }
    }
}
