/*
 * Schedules Azure AD Domain Service creation, keeps an organization's stored Azure subscription
 * list in step with Partner Center, and manages Azure role assignments and OMS workspaces. Most
 * methods get the organization's O365 settings and a MicrosoftOnlineServicesProxy from
 * CreateMicrosoftOnlineService, then hand the work to that proxy. Failures are reported by opening
 * a task through the task manager and writing the exception into it. After that, the methods
 * differ: some rethrow, some return an empty array or null, and the OMS write methods return a
 * ResultObject carrying the error. A comparer that puts the three built-in roles last sits at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;
using UtilizationRecord = TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecord;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        /// <summary>
        /// Queues a one-time scheduled task for the organization's package and returns the int that
        /// CreateOneTimeTask gives back. Each argument becomes a string parameter under a fixed
        /// ParameterId, which the task reads by that ID. No network or address value is checked
        /// here.
        /// </summary>
        public int RunAzureADDomainServiceCreateTask(
            int itemId,
            string azureLocation,
            string managedDomain,
            string resourceGroupName,
            string virtualNetworkName,
            string virtualNetworkAddressSpace,
            string domainServiceSubnetName,
            string domainServiceSubnetAddressRange,
            string workloadSubnetAddressRange)
        {
            // The organization is loaded only for its PackageId, and with logging turned off.
            var org = _organizationController.Value.GetOrganization(itemId, false);

            return _schedulerController.Value.CreateOneTimeTask(
                org.PackageId,
                "SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE",
                "Create Azure AD Domain Service: " + managedDomain,
                new[]
                    {
                        new ScheduleTaskParameterInfo
                            {
                                // Every ParameterValue is a string, so DataType tells the reader
                                // how to parse it; ITEM_ID is the only one marked Int, and it is
                                // stored as itemId.ToString().
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "AZURE_LOCATION",
                                ParameterValue = azureLocation
                            },
                        new ScheduleTaskParameterInfo
                            {
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "MANAGED_DOMAIN",
                                ParameterValue = managedDomain
                            },
                        new ScheduleTaskParameterInfo
                            {
                                DataType = ScheduleTaskParameterType.Int,
                                ParameterId = "ITEM_ID",
                                ParameterValue = itemId.ToString()
                            },
                        new ScheduleTaskParameterInfo
                            {
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "RESOURCE_GROUP_NAME",
                                ParameterValue = resourceGroupName
                            },
                        new ScheduleTaskParameterInfo
                            {
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "VN_NAME",
                                ParameterValue = virtualNetworkName
                            },
                        new ScheduleTaskParameterInfo
                            {
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "VN_ADDRESS_SPACE",
                                ParameterValue = virtualNetworkAddressSpace
                            },
                        new ScheduleTaskParameterInfo
                            {
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "DS_SUBNET_NAME",
                                ParameterValue = domainServiceSubnetName
                            },
                        new ScheduleTaskParameterInfo
                            {
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "DS_SUBNET_ADDRESS_RANGE",
                                ParameterValue = domainServiceSubnetAddressRange
                            },
                        new ScheduleTaskParameterInfo
                            {
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "WL_SUBNET_ADDRESS_RANGE",
                                ParameterValue = workloadSubnetAddressRange
                            }
                    }, 
                int.MaxValue, 
                5);
        }

        private static readonly TimeSpan SuspendAfterCancelPause = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Returns false when the settings lack an Azure plan id or tenant id, when Partner Center
        /// returns no subscription with an Id, or when every such subscription is Deleted.
        /// Otherwise it refreshes the stored id list, assigns the required roles and returns true.
        /// Example: stored ["a","B"], Partner Center returns A Active, B Deleted and C Active. The
        /// new list is ["A","C"], the sets differ, the settings are saved, and "B" is logged as
        /// removed.
        /// </summary>
        public bool AssignRequiredSubscriptionRolesIfNotExists(int itemId, bool logError = true)
        {
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId, logError);
                // This throw passes through the catch below, so it is logged when logError is set
                // and then rethrown.
                if (org == null) throw new ItemNotFoundException("Organization not found");

                var mosId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);

                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                // Returning here leaves the stored subscription list untouched.
                if (string.IsNullOrEmpty(settings.OrganizationAzureSettings?.AzurePlanId) || !settings.TenantId.HasValue)
                    return false;
                
                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosId, itemId);

                // Format "D" gives the tenant GUID as lowercase hex groups with hyphens, the form
                // passed to the Partner Center lookup.
                var tenantId = settings.TenantId.Value.ToString("D", global::System.Globalization.CultureInfo.InvariantCulture);
                var allPcSubscriptions = mos.GetAzurePlanSubscriptionsFullInfo(tenantId, settings.OrganizationAzureSettings.AzurePlanId) ?? [];

                // Entries without an Id are dropped. If nothing remains, the method returns before
                // the stored list is changed, so an empty or failed lookup never clears it.
                var allPcSubscriptionsWithId = allPcSubscriptions.Where(s => !String.IsNullOrEmpty(s.Id)).ToArray();

                if (allPcSubscriptionsWithId.Length == 0)
                    return false;
                
                // Deleted subscriptions are left out of the stored list, so one that turns Deleted
                // is removed from the organization on this run.
                var newSubscriptionsIds = allPcSubscriptionsWithId.Where(s => s.Status != SubscriptionStatus.Deleted).Select(s => s.Id).ToArray();
                var prevSubscriptionsIds = settings.OrganizationAzureSettings.SubscriptionsIds ?? [];

                // The in-memory settings get the new list even when it is not saved, because the
                // same object is passed on to the role assignment below.
                settings.OrganizationAzureSettings.SubscriptionsIds = newSubscriptionsIds;
                    
                // The comparison ignores case, order and duplicates, so a reordered or recased
                // list is not saved again.
                if (!prevSubscriptionsIds.ToHashSet(StringComparer.OrdinalIgnoreCase).SetEquals(newSubscriptionsIds))
                {
                    _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);
                    // Log changes
                    var removedFromOrg = prevSubscriptionsIds
                        .Except(newSubscriptionsIds, StringComparer.OrdinalIgnoreCase)
                        .ToArray();
                        
                    // Only removals are logged; newly added subscriptions are saved without a log
                    // line.
                    if (removedFromOrg.Length > 0)
                        _taskManager.Write($"ItemId={itemId}. Deleted Azure subscriptions removed from the " +
                            $"organization: {string.Join(", ", removedFromOrg)}.");
                }

                // Reached when every subscription was Deleted: the emptied list has already been
                // saved, but no roles are assigned.
                if (newSubscriptionsIds.Length == 0)
                    return false;
                
                mos.AssignRequiredAzureSubscriptionsRolesIfNotExists(settings);
                    
                return true;
            }
            catch (Exception ex)
            {
                // With logError false, both the lookup logging and the task error entry are
                // suppressed; the exception is still rethrown.
                if (logError)
                {
                    using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ASSIGN_REQUIRED_AZURE_SUBSCRIPTION_ROLES"))
                        WriteErrorAndCompleteTask(ex);
                }
                throw;
            }           
        }

        /// <summary>
        /// A null subscriptionId is passed through unchanged to the proxy. Any failure is logged in
        /// its own task and then rethrown to the caller.
        /// </summary>
        public void AssignAzureRoleToUser(int itemId, string userPrincipalName, string objectId, string roleName,
            string subscriptionId = null)
        {
            try
            {
                MicrosoftOnlineServicesProxy mos;
                // CreateMicrosoftOnlineService returns the organization's O365 settings and hands
                // back the proxy through the out parameter; both go to the proxy call.
                var organizationO365Settings = CreateMicrosoftOnlineService(itemId, out mos);

                mos.AssignAzureRoleToUser(organizationO365Settings, userPrincipalName, objectId, roleName, subscriptionId);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ASSIGN_AZURE_ROLE_TO_USER"))
                    WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        public void DeleteAzureRoleFromUser(int itemId, string userPrincipalName, string objectId, string roleName,
            string subscriptionId = null)
        {
            try
            {
                MicrosoftOnlineServicesProxy mos;
                var organizationO365Settings = CreateMicrosoftOnlineService(itemId, out mos);

                mos.DeleteAzureRoleFromUser(organizationO365Settings, userPrincipalName, objectId, roleName, subscriptionId);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "DELETE_AZURE_ROLE_FROM_USER"))
                    WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        /// <summary>
        /// Lists role definitions with Owner, Contributor and Reader first, then the rest, each
        /// group sorted by name. Errors are logged and give an empty array, unless they mark a
        /// foreign subscription.
        /// </summary>
        public AzureRoleDefinition[] GetAzureRoleDefinitions(int itemId, string subscriptionId = null)
        {
            try
            {
                MicrosoftOnlineServicesProxy mos;
                var organizationO365Settings = CreateMicrosoftOnlineService(itemId, out mos);

                var specRoles = new[] { "Owner", "Contributor", "Reader" };

                // The key is false for the three built-in roles, and false sorts before true.
                // Example: [Reader, Backup Operator, Owner, Contributor] becomes Contributor,
                // Owner, Reader, Backup Operator. The built-ins end up in alphabetical order, not
                // in specRoles order.
                return mos.GetAzureRoleDefinitions(organizationO365Settings, subscriptionId)
                    .ToList()
                    .OrderBy(role => specRoles.All(r => r != role.RoleName))
                    .ThenBy(role => role.RoleName)
                    .ToArray();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ROLE_DEFINITIONS"))
                    WriteErrorAndCompleteTask(ex);
                
                // Only the "does not belong to this organization" error reaches the caller. Every
                // other failure looks like an empty role list.
                if (IsForeignSubscription(ex)) throw;
                
                return new AzureRoleDefinition[0];
            }
        }

        /// <summary>
        /// Like GetAzureRoleDefinitions, but the proxy call is wrapped in a retry helper. If the
        /// error still reaches the catch, IsForeignSubscription matches the same text and rethrows
        /// it.
        /// </summary>
        public AzureUserRoleAssignment[] GetAzureUserRoleAssignments(int itemId, string subscriptionId = null)
        {
            AzureUserRoleAssignment[] result;
            MicrosoftOnlineServicesProxy mos;
            OrganizationO365Settings o365Settings;
            try
            {
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                // An assignment inside the lambda does not count as definite assignment, so result
                // needs a value before the helper runs.
                result = new AzureUserRoleAssignment[0];
                //20250724: Sometime, when all Azure subscriptions have been removed from the Organization in EC,
                //   if we request the AssignmentsList, we get an exception "does not belong to this organization".
                //   In this case we trying to repeat request.
                TalleRex.Base.Common.Utils.RepeatingRunAttempts(
                    repetitions: 5, 
                    pause: 5000, 
                    exceptionTextForRepeat: "does not belong to this organization", 
                    restoreError: true,
                    action: () => {
                        // Writes the captured local, so whichever attempt succeeds supplies the
                        // returned array.
                        result = mos.GetAzureUserRoleAssignments(o365Settings, subscriptionId);
                });
                
                return result;
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_USER_ROLE_ASSIGNMENTS"))
                    WriteErrorAndCompleteTask(ex);
                
                if (IsForeignSubscription(ex)) throw;
                
                return new AzureUserRoleAssignment[0];
            }
        }

        /// <summary>
        /// Walks the exception and each InnerException in turn, looking for the same message text
        /// the retry above watches for. Contains is ordinal and case-sensitive, and a null Message
        /// counts as no match.
        /// </summary>
        private static bool IsForeignSubscription(Exception ex)
        {
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e.Message?.Contains("does not belong to this organization") == true) return true;
            }
            return false;
        }

        /// <summary>
        /// Only writes the exception through the task manager. Each caller in this file opens a
        /// task with StartTask in a using block first, so the error is recorded in that task.
        /// </summary>
        public void WriteErrorAndCompleteTask(Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        #region OMS

        /// <summary>
        /// The whole call runs inside one task. A failure is added to the result under an error key
        /// and written to the task instead of being thrown, so callers must inspect the
        /// ResultObject.
        /// </summary>
        public ResultObject CreateOrUpdateAzureOMSWorkspace(
            int itemId,
            string resourceGroupName,
            string workspaceName,
            string azureLocation,
            int retentionInDays,
            string[] windowsEventLogNames,
            SkuNameEnum sku)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CREATE_AZURE_OMSWorkspace"))
            {
                try
                {
                    MicrosoftOnlineServicesProxy mos;
                    var organizationO365Settings = CreateMicrosoftOnlineService(itemId, out mos);

                    mos.CreateOrUpdateAzureOMSWorkspace(organizationO365Settings, resourceGroupName, workspaceName, azureLocation, retentionInDays, windowsEventLogNames, sku);
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_CREATE_AZURE_OMSWorkspace", ex);
                    _taskManager.WriteError(ex);
                }

                // Returning inside the using still disposes the task after the result has been
                // taken.
                return result;
            }
        }

        /// <summary>
        /// Follows the same pattern as CreateOrUpdateAzureOMSWorkspace: errors go into the result
        /// and the task log, and nothing is thrown.
        /// </summary>
        public ResultObject RemoveAzureOMSWorkspace(
            int itemId,
            string resourceGroupName,
            string workspaceName)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "REMOVE_AZURE_OMSWorkspace"))
            {
                try
                {
                    MicrosoftOnlineServicesProxy mos;
                    var organizationO365Settings = CreateMicrosoftOnlineService(itemId, out mos);

                    mos.RemoveAzureOMSWorkspace(organizationO365Settings, resourceGroupName, workspaceName);
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_AZURE_OMSWorkspace", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the first workspace the proxy lists. Null comes back both when there are none
        /// and when the lookup fails, so callers cannot tell the two apart.
        /// </summary>
        public AzureOMSWorkspace GetAzureOMSWorkspace(int itemId)
        {
            try
            {
                MicrosoftOnlineServicesProxy mos;
                var organizationO365Settings = CreateMicrosoftOnlineService(itemId, out mos);

                return mos.GetAzureOMSWorkspaces(organizationO365Settings).FirstOrDefault();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_OMSWorkspace"))
                    WriteErrorAndCompleteTask(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns null after logging any failure, so a null result may mean an error rather than
        /// missing keys.
        /// </summary>
        public AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(int itemId, string resourceGroupName, string workspaceName)
        {
            try
            {
                MicrosoftOnlineServicesProxy mos;
                var organizationO365Settings = CreateMicrosoftOnlineService(itemId, out mos);

                return mos.GetAzureOmsWorkspaceSharedKeys(organizationO365Settings, resourceGroupName, workspaceName);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GetAzureOmsWorkspaceSharedKeys"))
                    WriteErrorAndCompleteTask(ex);
            }
            return null;
        }

        /// <summary>
        /// Turns collection of one event log on or off depending on the flag. Failures are logged
        /// and swallowed, so the caller gets no sign that the change did not happen.
        /// </summary>
        public void SetupAzureOmsWorkspaceEventLog(int itemId, string resourceGroupName, string workspaceName, string eventLog, bool on)
        {
            try
            {
                MicrosoftOnlineServicesProxy mos;
                var organizationO365Settings = CreateMicrosoftOnlineService(itemId, out mos);

                mos.SetupAzureOmsWorkspaceEventLog(organizationO365Settings, resourceGroupName, workspaceName, eventLog, on);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SetupAzureOmsWorkspaceEventLog"))
                    WriteErrorAndCompleteTask(ex);
            }
        }

        /// <summary>
        /// An empty array means no workspaces were found; null means the call failed and was
        /// logged.
        /// </summary>
        public AzureOMSWorkspace[] GetAzureOMSWorkspaces(int itemId)
        {
            try
            {
                MicrosoftOnlineServicesProxy mos;
                var organizationO365Settings = CreateMicrosoftOnlineService(itemId, out mos);

                return mos.GetAzureOMSWorkspaces(organizationO365Settings).ToArray();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_OMSWorkspaces"))
                    WriteErrorAndCompleteTask(ex);
            }
            return null;
        }

        /// <summary>
        /// As with GetAzureOMSWorkspaces, null means the query failed and an empty array means no
        /// activity items.
        /// </summary>
        public AzureActivityItem[] QueryAzureActivityAlerts(int itemId, string resourceGroupName, string workspaceName)
        {
            try
            {
                MicrosoftOnlineServicesProxy mos;
                var organizationO365Settings = CreateMicrosoftOnlineService(itemId, out mos);

                return mos.QueryAzureActivityAlerts(organizationO365Settings, resourceGroupName, workspaceName).ToArray();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_QueryAzureActivityAlerts"))
                    WriteErrorAndCompleteTask(ex);
            }
            return null;
        }

        #endregion
        #region Billing

        /// <summary>
        /// Holds one organization's values for one billing period: the amount, the not-yet-invoiced
        /// record ids, and the invoice items built from them. The full-record list is marked
        /// Obsolete, so any code that uses it gets a warning.
        /// </summary>
        internal class MiddleDataForInvoicesCalc
        {
            public DateTime Period { get; set; }
            public decimal Amount { get; set; }
            [Obsolete]
            public List<UtilizationRecord> NotInvoicedRecords { get; set; }
            public List<long> NotInvoicedRecordsIds { get; set; }
            public List<AzureEcInvoiceItem> InvoiceItems { get; set; }
            public int OrganizationItemId { get; set; }
        }
        #endregion Billing
        
		/// <summary>
		/// Orders role names so that Owner, Contributor and Reader come after all other roles, the
		/// reverse of the grouping in GetAzureRoleDefinitions. Matching is exact and
		/// case-sensitive, so "owner" counts as an ordinary role. Example: [Reader, Backup
		/// Operator, Owner] sorts to Backup Operator, Owner, Reader.
		/// </summary>
		public class RoleComparer : IComparer<string>
        {
		    public int Compare(string x, string y)
		    {
		        // A special role sorts after any other role. Two special roles, or two other roles,
		        // are ordered by name.
		        var xSpec = _specRoles.Any(r => r == x);
		        var ySpec = _specRoles.Any(r => r == y);
		        // Returning 1 when only x is special puts x after y; -1 puts the ordinary x first.
		        if (xSpec != ySpec) return xSpec ? 1 : -1;
		        
		        // Ordinal comparison sorts uppercase before lowercase, and a null name sorts
		        // before any string.
		        return String.Compare(x, y, StringComparison.Ordinal);
		    }
		        
		    /// <summary>
		    /// The array is created for each comparer instance and is only ever read.
		    /// </summary>
		    private readonly string[] _specRoles = { "Owner", "Contributor", "Reader" };
        }
    }
}
