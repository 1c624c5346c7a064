using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.Providers.Base.ResultObjects;
using User = TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Calls of IMicrosoftOnlineServices that the enterprise server's bot code makes (its Teams app, the AAD user and the
    /// sign-in logs): each posts its arguments under the caller's parameter names and throws when the server agent
    /// reports failure.
    /// </summary>
    public partial class MicrosoftOnlineServices
    {
        public TeamsAppInstallationStatus GetTeamsAppInstallationStatus(string tenantId, string teamsAppManifestId)
        {
            return AsyncHelpers.RunSync(() => GetTeamsAppInstallationStatusAsync(tenantId, teamsAppManifestId));
        }

        public async Task<TeamsAppInstallationStatus> GetTeamsAppInstallationStatusAsync(string tenantId, string teamsAppManifestId)
        {
            var response = await SendPostRequestAsync<TeamsAppInstallationStatus, object>(EnviromentHelper.GetTeamsAppInstallationStatus, new { tenantId, teamsAppManifestId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<ResultObject> AddTeamsAppForUserAsync(string tenantId, string userAzureObjectId, string internalAppId)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.AddTeamsAppForUser, new { tenantId, userAzureObjectId, internalAppId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<ResultObject> AddOrUpdateTeamsAppConsentForUserAsync(string tenantId, string userAzureObjectId, string teamsAppManifestId)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.AddOrUpdateTeamsAppConsentForUser, new { tenantId, userAzureObjectId, teamsAppManifestId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<ResultObject> AddOrUpdateTeamsAppApplicationPermisionForOrganizationAsync(string tenantId, string teamsAppManifestId)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.AddOrUpdateTeamsAppApplicationPermisionForOrganization, new { tenantId, teamsAppManifestId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<User> GetAADUserAsync(OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            var response = await SendPostRequestAsync<User, object>(EnviromentHelper.GetAADUser, new { o365Settings, userPrincipalName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<List<SignInLogModel>> GetSignInLogsBetaAsync(string tenantId, string userPrincipalName, DateTimeOffset? startDateTime, DateTimeOffset? endDateTime)
        {
            var response = await SendPostRequestAsync<List<SignInLogModel>, object>(EnviromentHelper.GetSignInLogsBeta, new { tenantId, userPrincipalName, startDateTime, endDateTime });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }
    }
}
