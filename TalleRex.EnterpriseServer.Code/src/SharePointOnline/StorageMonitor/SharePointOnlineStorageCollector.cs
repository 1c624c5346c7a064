/*
 * Gathers SharePoint Online storage usage per tenant for one monitoring run. Collect walks the
 * O365 organizations under the root package through ProcessActionForAllO365Organizations. It skips
 * organizations outside the selected one, external tenants, tenants whose app permissions are
 * read-only, and organizations where no user is licensed for SharePoint Online. The first accepted
 * organization of a tenant creates the item and triggers ReadStorage. Later organizations on that
 * tenant are only appended to it. The tenant dictionary and the resource-group cache are shared by
 * every callback within one Collect call, and each collected item is logged before the list is
 * returned.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor
{
    /// <summary>
    /// Collects per-tenant SharePoint Online usage for a monitoring run: figures are read once per
    /// distinct tenant and every organization using it is folded into that tenant's item.
    /// </summary>
    public class SharePointOnlineStorageCollector : ISharePointOnlineStorageCollector
    {
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly ITaskManager _taskManager;

        public SharePointOnlineStorageCollector(
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            ITaskManager taskManager)
        {
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _taskManager = taskManager;
        }

        public List<SharePointOnlineStorageItem> Collect(int rootPackageId, int organizationItemId)
        {
            // Keyed by tenant so several organizations on one tenant yield a single item and a
            // single storage read.
            Dictionary<Guid, SharePointOnlineStorageItem> itemsByTenant = new();
            // Handed to every GetOrgUsersO365ResourceGroups call in this run so that method can
            // reuse lookups across organizations.
            Dictionary<string, List<Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup>> resourceGroupsCache = new();
            string sharePointOnlineGroup = O365ResourceGroups.SharePointOnline.ToString();

            _microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(rootPackageId,
                (org, packageId, o365Settings, mos) =>
                {
                    // Zero or a negative id means all organizations; a positive id restricts the
                    // run to that one organization, and the others are dropped without a log line.
                    if (organizationItemId > 0 && org.Id != organizationItemId)
                    {
                        return;
                    }

                    // These skips run before the tenant lookup, so an organization skipped here
                    // never joins a tenant item.
                    if (o365Settings.IsExternalTenantBool)
                    {
                        _taskManager.Write($"Organization '{org.Name}' skipped: External Tenant.");
                        return;
                    }

                    if (o365Settings.AppPermissionsReadOnly)
                    {
                        _taskManager.Write($"Organization '{org.Name}' skipped: the tenant application permissions are read-only.");
                        return;
                    }

                    // Continues only when at least one user's resource groups include SharePoint
                    // Online by name.
                    if (!_microsoftOnlineServicesController.Value.GetOrgUsersO365ResourceGroups(org.Id, resourceGroupsCache)
                        .Any(r => r.Name == sharePointOnlineGroup))
                    {
                        _taskManager.Write($"Organization '{org.Name}' skipped: no user has a SharePoint Online license.");
                        return;
                    }

                    Guid tenantId = o365Settings.TenantId!.Value;

                    // Second and later organizations reuse the first one's figures, e.g.
                    // organizations A then B on one tenant give OrganizationNames "A, B" and two
                    // Organizations entries, with storage read once.
                    if (itemsByTenant.TryGetValue(tenantId, out SharePointOnlineStorageItem existingItem))
                    {
                        _taskManager.Write($"Organization '{org.Name}' shares the tenant with '{existingItem.OrganizationNames}'.");

                        existingItem.OrganizationNames += ", " + org.Name;
                        existingItem.Organizations.Add(ToItemOrganization(org, packageId));
                        return;
                    }

                    SharePointOnlineStorageItem item = new()
                    {
                        TenantId = tenantId,
                        OrganizationNames = org.Name
                    };
                    item.Organizations.Add(ToItemOrganization(org, packageId));

                    // Added before ReadStorage so a failed read still leaves the tenant in the
                    // result, with DataAvailable false.
                    itemsByTenant.Add(tenantId, item);

                    ReadStorage(item, org, o365Settings, mos);
                },
                (org, reason) =>
                {
                    // The failure callback applies the same organization filter, so a
                    // single-organization run logs only its own skip reason.
                    if (organizationItemId > 0 && org.Id != organizationItemId)
                    {
                        return;
                    }

                    _taskManager.Write($"Organization '{org.Name}' skipped: {reason}.");
                });

            List<SharePointOnlineStorageItem> items = itemsByTenant.Values.ToList();
            foreach (SharePointOnlineStorageItem item in items)
            {
                // Items without data are logged as errors but are still returned.
                if (item.DataAvailable)
                {
                    _taskManager.Write($"Organization(s): {item.OrganizationNames}. " +
                        $"Usage Size: {SharePointOnlineStorageReport.Format(item.UsageSizeGb)} GB, " +
                        $"Limit Size: {SharePointOnlineStorageReport.Format(item.LimitSizeGb)} GB, " +
                        $"Usage: {SharePointOnlineStorageReport.Format(item.UsagePercent)}%.");
                }
                else
                {
                    _taskManager.WriteError($"Organization(s): {item.OrganizationNames}. SharePoint Online storage data unavailable.");
                }
            }

            return items;
        }

        private static SharePointOnlineStorageOrganization ToItemOrganization(Providers.Base.HostedSolution.Organization org, int packageId)
        {
            return new SharePointOnlineStorageOrganization
            {
                OrgItemId = org.Id,
                Name = org.Name,
                PackageId = packageId
            };
        }

        /// <summary>
        /// Reads the tenant quota and per-site sizes through the first organization's proxy. It
        /// sets figures only when IsDataReceived accepts them, so UsagePercent never divides by a
        /// zero limit.
        /// </summary>
        private void ReadStorage(
            SharePointOnlineStorageItem item,
            Providers.Base.HostedSolution.Organization org,
            Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            Core.Server.Client.MicrosoftOnlineServicesProxy mos)
        {
            try
            {
                // A null site list is treated as empty, which IsDataReceived then rejects.
                var sites = mos.GetSharePointOnlineSitesDiskSpaces(o365Settings) ?? Array.Empty<Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteDiskSpace>();
                double limitSizeGb = mos.GetTenantStorageQuota(o365Settings);

                item.DataAvailable = SharePointOnlineStorageReport.IsDataReceived(limitSizeGb, sites.Length);

                if (item.DataAvailable)
                {
                    item.LimitSizeGb = limitSizeGb;
                    // Sites of 10.5 and 4.5 against a 100 limit give UsageSizeGb 15 and
                    // UsagePercent 15.
                    item.UsageSizeGb = sites.Sum(x => x.DiskSpace);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown, so one tenant's failure does not stop the
                // remaining organizations.
                item.DataAvailable = false;

                _taskManager.WriteError(ex, $"Error of reading SharePoint Online storage of organization '{org.Name}'");
            }
        }
    }
}
