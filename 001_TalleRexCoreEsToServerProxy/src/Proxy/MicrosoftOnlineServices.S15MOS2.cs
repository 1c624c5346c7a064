using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Assignments;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Calls of IMicrosoftOnlineServices that the enterprise server's Intune app sync makes: each posts its arguments
    /// under the provider method's parameter names and throws when the server agent reports failure.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public async Task<IntuneAppInfo[]> GetAppsAsync(OrganizationO365Settings settings)
        {
            var response = await SendPostRequestAsync<IntuneAppInfo[], object>(EnviromentHelper.GetIntuneApps, new { settings });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task DeleteIntuneAppAsync(OrganizationO365Settings settings, Guid appId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.DeleteIntuneApp, new { settings, appId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task SetIntuneAppLogoAsync(OrganizationO365Settings settings, Guid appId, byte[] logo)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.SetIntuneAppLogo, new { settings, appId, logo });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<AppAssignment> GetAppAssignmentsAsync(OrganizationO365Settings settings, Guid appId)
        {
            var response = await SendPostRequestAsync<AppAssignment, object>(EnviromentHelper.GetAppAssignments, new { settings, appId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task SetAppAssignmentsAsync(OrganizationO365Settings settings, Guid appId, List<Guid> requiredGroups, List<Guid> availableGroups, bool allDevices = false, bool allUsers = false)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.SetAppAssignments, new { settings, appId, requiredGroups, availableGroups, allDevices, allUsers });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<IntuneEnrollmentStatusPage> UpdateEnrollmentStatusPageAsync(OrganizationO365Settings settings, IntuneEnrollmentStatusPage profile)
        {
            var response = await SendPostRequestAsync<IntuneEnrollmentStatusPage, object>(EnviromentHelper.UpdateEnrollmentStatusPage, new { settings, profile });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<Microsoft365Group> GetMicrosoft365GroupAsync(OrganizationO365Settings settings, string groupId)
        {
            var response = await SendPostRequestAsync<Microsoft365Group, object>(EnviromentHelper.GetMicrosoft365Group, new { settings, groupId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task UpdateMicrosoft365GroupAsync(OrganizationO365Settings settings, string groupId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.UpdateMicrosoft365Group, new { settings, groupId, displayName, mailNickname, description, ownersUserPrincipalNames });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task DeleteMicrosoft365GroupAsync(OrganizationO365Settings settings, string groupId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.DeleteMicrosoft365Group, new { settings, groupId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<string> CreateO365SecurityGroupIfNotExistsAsync(OrganizationO365Settings settings, string displayName, string description, string mailNickName)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.CreateO365SecurityGroupIfNotExists, new { settings, displayName, description, mailNickName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<string[]> GetO365GroupTransitiveMemberIdsAsync(OrganizationO365Settings settings, string groupDisplayNameOrId)
        {
            var response = await SendPostRequestAsync<string[], object>(EnviromentHelper.GetO365GroupTransitiveMemberIds, new { settings, groupDisplayNameOrId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }
    }
}
