/*
 * Decides whether an organization must be treated as read-only by reading its Microsoft 365
 * settings without cache. Missing settings count as writable, and any failure to read them is
 * logged and counts as read-only.
 */
using System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    public static class ReadOnlyTenantGuard
    {
        public static bool IsReadOnlyTenant(IOrganizationController organizationController, ITaskManager taskManager, int itemId, string purpose)
        {
            try
            {
                return organizationController.GetOrganizationO365SettingsWithoutCache(itemId)?.AppPermissionsReadOnly == true;
            }
            catch (Exception ex)
            {
                taskManager.WriteError(ex, $"The Microsoft 365 settings of organization {itemId} could not be read; " +
                                           $"the organization is treated as read-only for {purpose}");
                return true;
            }
        }
    }
}
