using System;
using System.Linq;
using Newtonsoft.Json;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;

/// <summary>
/// A user's manager across the panel and a device's directory (RemoteAdController's syncs): a manager crosses over
/// only through a mapped user, the directory user that RemoteAdUsers maps to the panel account. A manager with no
/// mapped counterpart on the other side cannot be named there.
/// </summary>
public static class RemoteAdManagerHelper
{
    /// <summary>
    /// The directory user that stands for the panel user's manager on the device (the directory's own data, as the
    /// agent reported it, so the agent finds it by UPN, SAM account name or distinguished name); null when the panel
    /// user has no manager or the manager is mapped to no directory user of this device.
    /// </summary>
    public static OrganizationUser GetManagerForRemoteAd(int deviceId, OrganizationUser localUser, RemoteAdController remoteAdController, ITaskManager taskManager)
    {
        if (localUser.Manager == null || localUser.Manager.AccountId <= 0)
            return null;

        var remoteManager = remoteAdController.GetOrgUserRemoteUsers(localUser.ItemId, localUser.Manager.AccountId)
            .FirstOrDefault(u => u.DeviceId == deviceId);
        if (remoteManager == null)
        {
            taskManager.Write($"The manager (Id: {localUser.Manager.AccountId}) has no mapped remote AD user on the device; no manager is sent.");
            return null;
        }

        var manager = string.IsNullOrEmpty(remoteManager.Info)
            ? new OrganizationUser()
            : JsonConvert.DeserializeObject<OrganizationUser>(remoteManager.Info) ?? new OrganizationUser();
        manager.UserPrincipalName = remoteManager.UserPrincipalName;
        manager.DisplayName ??= remoteManager.DisplayName;
        // The chain ends here: MapOrgToAdSyncUser follows Manager recursively.
        manager.Manager = null;
        return manager;
    }

    /// <summary>
    /// The panel account to set as the user's manager from the directory's data: none when the directory user has
    /// no manager, the account mapped to the directory manager, else (the directory manager is mapped to no panel
    /// account) the panel's current manager, kept.
    /// </summary>
    public static OrganizationUser GetManagerForPanel(int itemId, OrganizationUser userData, OrganizationUser orgUser, RemoteAdUser remoteManagerMappedUser,
        Defer<IOrganizationController> organizationController, ITaskManager taskManager)
    {
        if (string.IsNullOrEmpty(userData.Manager?.UserPrincipalName))
            return null;

        if (remoteManagerMappedUser == null || remoteManagerMappedUser.MappedAccountId <= 0)
        {
            taskManager.Write($"The remote manager {userData.Manager.UserPrincipalName} is not mapped to a panel user; the panel's manager is kept.");
            return orgUser.Manager;
        }

        return organizationController.Value.GetUserGeneralSettings(itemId, remoteManagerMappedUser.MappedAccountId);
    }

    /// <summary>
    /// Whether the panel user's manager already is what the directory names, by the rule GetManagerForPanel applies.
    /// </summary>
    public static bool IsManagersEqual(OrganizationUser panelUser, OrganizationUser remoteUser, RemoteAdUser remoteManagerMappedUser, ITaskManager taskManager)
    {
        var panelManagerId = panelUser.Manager?.AccountId ?? 0;
        if (string.IsNullOrEmpty(remoteUser.Manager?.UserPrincipalName))
            return panelManagerId <= 0;

        // A directory manager mapped to no panel account leaves the panel's manager as it is.
        if (remoteManagerMappedUser == null || remoteManagerMappedUser.MappedAccountId <= 0)
            return true;

        var equal = panelManagerId == remoteManagerMappedUser.MappedAccountId;
        if (!equal)
            taskManager.Write($"Manager differs: panel account {panelManagerId}, remote {remoteUser.Manager.UserPrincipalName} (account {remoteManagerMappedUser.MappedAccountId}).");
        return equal;
    }
}
