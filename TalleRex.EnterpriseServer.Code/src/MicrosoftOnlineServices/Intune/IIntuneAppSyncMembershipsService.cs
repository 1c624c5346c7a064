/*
 * Declares reconciliation of Intune app memberships against three kinds of target: accounts,
 * protection policy profiles and device settings. Three org-wide methods take an OrgContext, and
 * every other member takes the organization's O365 settings and the caller's
 * MicrosoftOnlineServicesProxy. Each target kind has four members: a reconcile keyed by the target
 * id, a reconcile keyed by intuneAppId, and a matching pair of readers returning
 * IntuneAppMembershipStatus lists. All members return Task.
 */
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Core.Server.Client;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune
{
    public interface IIntuneAppSyncMembershipsService
    {
        /// <summary>
        /// The three org-wide passes take both orgItemId and an OrgContext, which
        /// IOrgContextFactory builds from an orgItemId, settings and a proxy.
        /// </summary>
        Task ReconcileAccountAppMembershipsForOrg(int orgItemId, OrgContext orgContext);
        Task ReconcileProfileAppMembershipsForOrg(int orgItemId, OrgContext orgContext);
        Task ReconcileDeviceSettingAppMembershipsForOrg(int orgItemId, OrgContext orgContext);

        // Per-account.
        Task ReconcileAccountIntuneAppMembershipsAsync(
            int accountId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        // Per-app — account targets of a specific IntuneApps row
        Task ReconcileIntuneAppAccountMembershipsAsync(
            int intuneAppId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        // Read-only helpers for the account edit-UI matrix.
        Task<List<IntuneAppMembershipStatus>> GetAccountIntuneAppMembershipStatusesAsync(
            int accountId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        /// <summary>
        /// This app-keyed reader also takes orgItemId, which the account-keyed reader above does
        /// not.
        /// </summary>
        Task<List<IntuneAppMembershipStatus>> GetIntuneAppAccountMembershipStatusesAsync(
            int intuneAppId,
            int orgItemId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        // Per-policy (AppProtectionPolicy) — policy targets of a specific ProfilesRel row
        Task ReconcilePolicyIntuneAppMembershipsAsync(
            int profileId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        /// <summary>
        /// App-keyed counterpart of ReconcilePolicyIntuneAppMembershipsAsync.
        /// </summary>
        Task ReconcileIntuneAppPolicyMembershipsAsync(
            int intuneAppId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        // Read-only helpers for the policy edit-UI matrix.
        Task<List<IntuneAppMembershipStatus>> GetPolicyIntuneAppMembershipStatusesAsync(
            int profileId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        /// <summary>
        /// Like the account version, this app-keyed reader adds orgItemId to the app id.
        /// </summary>
        Task<List<IntuneAppMembershipStatus>> GetIntuneAppPolicyMembershipStatusesAsync(
            int intuneAppId,
            int orgItemId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        // Per-device-setting (DeviceConfiguration) — device setting targets of a specific ProfilesRel row
        Task ReconcileDeviceSettingIntuneAppMembershipsAsync(
            int settingId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        /// <summary>
        /// App-keyed counterpart of ReconcileDeviceSettingIntuneAppMembershipsAsync.
        /// </summary>
        Task ReconcileIntuneAppDeviceSettingMembershipsAsync(
            int intuneAppId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        // Read-only helpers for the device-setting edit-UI matrix.
        Task<List<IntuneAppMembershipStatus>> GetDeviceSettingIntuneAppMembershipStatusesAsync(
            int settingId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);

        /// <summary>
        /// Takes orgItemId in addition to the app id, matching the other two app-keyed readers.
        /// </summary>
        Task<List<IntuneAppMembershipStatus>> GetIntuneAppDeviceSettingMembershipStatusesAsync(
            int intuneAppId,
            int orgItemId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos);
    }
}
