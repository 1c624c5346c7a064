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
        public Task<IntuneAppInfo[]> GetAppsAsync(OrganizationO365Settings settings) =>
            PostAsync<IntuneAppInfo[]>(EnviromentHelper.GetIntuneApps, new { settings });

        public Task DeleteIntuneAppAsync(OrganizationO365Settings settings, Guid appId) =>
            PostAsync(EnviromentHelper.DeleteIntuneApp, new { settings, appId });

        public Task SetIntuneAppLogoAsync(OrganizationO365Settings settings, Guid appId, byte[] logo) =>
            PostAsync(EnviromentHelper.SetIntuneAppLogo, new { settings, appId, logo });

        public Task<AppAssignment> GetAppAssignmentsAsync(OrganizationO365Settings settings, Guid appId) =>
            PostAsync<AppAssignment>(EnviromentHelper.GetAppAssignments, new { settings, appId });

        public Task SetAppAssignmentsAsync(OrganizationO365Settings settings, Guid appId, List<Guid> requiredGroups, List<Guid> availableGroups, bool allDevices = false, bool allUsers = false) =>
            PostAsync(EnviromentHelper.SetAppAssignments, new { settings, appId, requiredGroups, availableGroups, allDevices, allUsers });

        public Task<IntuneEnrollmentStatusPage> UpdateEnrollmentStatusPageAsync(OrganizationO365Settings settings, IntuneEnrollmentStatusPage profile) =>
            PostAsync<IntuneEnrollmentStatusPage>(EnviromentHelper.UpdateEnrollmentStatusPage, new { settings, profile });

        public Task<Microsoft365Group> GetMicrosoft365GroupAsync(OrganizationO365Settings settings, string groupId) =>
            PostAsync<Microsoft365Group>(EnviromentHelper.GetMicrosoft365Group, new { settings, groupId });

        public Task UpdateMicrosoft365GroupAsync(OrganizationO365Settings settings, string groupId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames) =>
            PostAsync(EnviromentHelper.UpdateMicrosoft365Group, new { settings, groupId, displayName, mailNickname, description, ownersUserPrincipalNames });

        public Task DeleteMicrosoft365GroupAsync(OrganizationO365Settings settings, string groupId) =>
            PostAsync(EnviromentHelper.DeleteMicrosoft365Group, new { settings, groupId });

        public Task<string> CreateO365SecurityGroupIfNotExistsAsync(OrganizationO365Settings settings, string displayName, string description, string mailNickName) =>
            PostAsync<string>(EnviromentHelper.CreateO365SecurityGroupIfNotExists, new { settings, displayName, description, mailNickName });

        public Task<string[]> GetO365GroupTransitiveMemberIdsAsync(OrganizationO365Settings settings, string groupDisplayNameOrId) =>
            PostAsync<string[]>(EnviromentHelper.GetO365GroupTransitiveMemberIds, new { settings, groupDisplayNameOrId });
    }
}
