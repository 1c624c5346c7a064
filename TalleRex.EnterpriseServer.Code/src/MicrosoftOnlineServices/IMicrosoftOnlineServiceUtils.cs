/*
 * Declares shared helpers for Microsoft Online services: reading service, O365 and policy settings
 * and partner ids, resolving a proxy for an organization, and running a caller-supplied action
 * over organizations, service ids or O365 organizations under a user or root package, plus a retry
 * helper that takes an attempt count and a delay.
 */
using System.Collections.Specialized;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Core.Server.Client;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial interface IMicrosoftOnlineServiceUtils
{
    /// <summary>
    /// Both ids default to zero, so either may be omitted.
    /// </summary>
    StringDictionary GetMsolServiceAdditionalSettings(int serviceId = 0, int itemId = 0);
    OrganizationO365Settings GetO365Settings(int itemId);
    UserSettings GetAzurePolicySettings(int packageId);
    string GetPartnerId(int packageId);
    int GetDefaultMsolServiceId();
    void ProcessActionForAllOrganizations(int userId, Action<int> action);
    void ProcessActionForAllOrgsWithAzureSubscription(int userId, Action<int, int> action);
    void ProcessActionForAllMsolServicesIds(Action<int> action);
    void ProcessActionForAllO365OrgsWithAzureSubscription(int rootPackageId, Action<Organization, int, OrganizationO365Settings, MicrosoftOnlineServicesProxy> action);
    int CountAllO365OrganizationsWithAzureSubscription(int rootPackageId);
    void ProcessActionForAllO365Organizations(int rootPackageId, Action<Organization, int, OrganizationO365Settings, MicrosoftOnlineServicesProxy> action);
    /// <summary>
    /// This overload adds an onSkipped callback that receives the organization and a string.
    /// </summary>
    void ProcessActionForAllO365Organizations(int rootPackageId, Action<Organization, int, OrganizationO365Settings, MicrosoftOnlineServicesProxy> action, Action<Organization, string> onSkipped);
    Task ProcessActionForAllO365OrganizationsAsync(int rootPackageId, Func<Organization, int, OrganizationO365Settings, MicrosoftOnlineServicesProxy, Task> action);
    UserInfoInternal GetUser(int userId);
    void RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, Action action);
    /// <summary>
    /// Returns the proxy and supplies the organization's O365 settings through the out parameter.
    /// </summary>
    MicrosoftOnlineServicesProxy GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, int itemId);
}
