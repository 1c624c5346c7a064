/*
 * Exposes an organization's Azure operations: building an invoice from stored Azure billing data,
 * creating and removing a managed AD domain service, listing locations, resource groups and
 * virtual networks, managing role assignments, and managing log workspaces. Most methods turn an
 * organization item id into its O365 settings and a MicrosoftOnlineServices instance through
 * CreateMicrosoftOnlineService, then hand the call to that instance. Mutating operations open a
 * result task before the work and close it in a finally block. Read operations start a task only
 * inside their catch block, close it through WriteErrorAndCompleteTask, and then return null or an
 * empty array. Two methods do not act at once but queue a one-time scheduled task whose arguments
 * are stored as string parameters.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.EnterpriseServer.Data;

namespace TalleRex.EnterpriseServer
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        /// <summary>
        /// Builds a displayable Invoice from the Azure invoice linked to a platform invoice id,
        /// without changing any stored data.
        /// </summary>
        public Invoice GetAzureInvoice(int invoiceId, int userId)
        {
            // The platform invoice id is first mapped to the Azure invoice id; the Azure record is
            // then loaded with that mapped id, not with invoiceId itself.
            var azureInvoiceId = Singleton<AzureDataProvider>.Inst.GetAzureEcInvoiceIdForInvoiceId(invoiceId);

            var user = _userController.Value.GetUser(userId);

            var azureInvoice = Singleton<AzureDataProvider>.Inst.GetAzureEcInvoice(azureInvoiceId);

            // BillingPeriod is the last comma-separated piece of the Azure comment, untrimmed: "a,
            // b, c" gives " c", and a comment with no comma is used whole. Items with CostRounded
            // of zero or less are dropped. Quantity is rounded to six decimals before the decimal
            // cast, so 1.23456789 becomes 1.234568. The invoice number is the platform id with a
            // prefix, so invoice 42 becomes "Azure-42". InvoiceMessage is read from the customer's
            // "SettingsEcommercePolicy" settings.
            var result = new Invoice
            {
                IsAzureInvoice = true,
                InvoiceMessage = _userController.Value.GetUserSettings(userId, "SettingsEcommercePolicy")["InvoiceMessage"],
                BillingPeriod = azureInvoice.Comment.Split(',').Last(),
                Customer = user,
                Currency = azureInvoice.Currency,
                Date = azureInvoice.AddingTime.Date,
                Number = "Azure-" + invoiceId,
                ShowUnitColumn = true,
                Items = azureInvoice.Items.Where(i => i.CostRounded > 0).Select(i => new InvoiceItem
                {
                    Unit = i.Unit,
                    Name = i.ResourceCategory + "/" + i.ResourceSubcategory,
                    StartDateTime = i.StartDateTime,
                    EndDateTime = i.EndDateTime,
                    Description = azureInvoice.Comment + ": " + i.ResourceName + "/" + i.ResourceGroup + "/" + i.Resource,
                    Quantity = (decimal)Math.Round(i.ConsumedBillable, 6),
                    Amount = i.CostRounded,
                    Price = (decimal)i.Rate
                }).ToList()
            };
            return result;
        }        

        /// <summary>
        /// Creates the domain service synchronously inside a result task and returns that task's
        /// result object.
        /// </summary>
        public ResultObject CreateAzureADDomainService(int itemId, string azureLocation, string managedDomain,
            string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace,
            string domainServiceSubnetName, string workloadSubnetName, string domainServiceSubnetAddressRange,
            string workloadSubnetAddressRange)
        {
            // The task is started before the try block so that the finally block always has a task
            // to complete, even on the early return.
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CREATE_AZURE_ADDomainService");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                // A missing organization sets IsSuccess to false and returns early; the finally
                // block still runs and completes the task with this result.
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                // The service id comes from the organization's package, and the O365 settings come
                // from the item id; both are needed for the call below.
                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                var o365Org = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosService = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);

                mosService.CreateAzureADDomainService(o365Org, azureLocation, managedDomain, resourceGroupName,
                    virtualNetworkName, virtualNetworkAddressSpace, domainServiceSubnetName, workloadSubnetName,
                    domainServiceSubnetAddressRange, workloadSubnetAddressRange);
            }
            catch (Exception e)
            {
                // The error is recorded on the result and written to the task log. Because of the
                // rethrow, the caller then receives the exception instead of the result, but only
                // after the finally block has closed the task.
                result.AddError("MICROSOFT_ONLINE_SERVICES_CREATE_AZURE_ADDomainService", e);
                _taskManager.Value.WriteError(e);
                throw;
            }
            finally
            {
                // The completion overload is chosen from IsSuccess: a failed result is passed to
                // the task manager, and a successful run completes without it.
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the organization's domain service resource, or null after any exception.
        /// </summary>
        public AzureResource GetAzureADDomainService(int itemId)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                return mos.GetAzureADDomainService(o365Org);
            }
            catch (Exception e)
            {
                // No task is open in this read path, so one is started here only so that
                // WriteErrorAndCompleteTask has a task to log the error under and then close.
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ADDomainService");
                WriteErrorAndCompleteTask(e);
            }
            return null;
        }

        /// <summary>
        /// Shared resolver used by most methods here. It throws ApplicationException when the
        /// organization does not exist, and each caller's catch block turns that into a logged
        /// error. The service instance is returned through the out parameter and the O365 settings
        /// as the return value.
        /// </summary>
        public OrganizationO365Settings CreateMicrosoftOnlineService(int itemId, out MicrosoftOnlineServices mos)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                throw new ApplicationException("Organization not found");
            }

            var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
            var o365Org = _organizationController.Value.GetOrganizationO365Settings(itemId);
            mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
            return o365Org;
        }


        /// <summary>
        /// Same task pattern as creation, except the catch block does not rethrow, so the caller
        /// always gets the result object and must check it for errors.
        /// </summary>
        public ResultObject RemoveAzureADDomainService(int itemId, bool removeVirtualNetwotkAndResourceGroup)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "REMOVE_AZURE_ADDomainService");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                var o365Org = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosService = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);

                mosService.RemoveAzureADDomainService(o365Org, removeVirtualNetwotkAndResourceGroup);
            }
            catch (Exception e)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_AZURE_ADDomainService", e);
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns an empty array instead of null when resolving or querying fails.
        /// </summary>
        public AzureLocation[] GetAzureDomainServiceLocations(int itemId)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                return mos.GetAzureDomainServiceLocations(o365Org);
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_DOMAINSERVICE_LOCATIONS");
                WriteErrorAndCompleteTask(e);
            }
            return new AzureLocation[] {};
        }

        /// <summary>
        /// With a positive itemId the locations come from that organization. Otherwise they come
        /// from the first qualifying organization found through CallFunctionForFirstOrganizations.
        /// </summary>
        public AzureLocation[] GetAzureLocations(int itemId, string providerNameSpace, string resourceTypeName)
        {
            try
            {
                AzureLocation[] result;
                // An itemId of zero or less, for example 0, takes the search branch instead of
                // resolving an organization directly.
                if (itemId > 0)
                {
                    var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                    return mos.GetAzureLocationsForResourceType(o365Org, providerNameSpace, resourceTypeName);
                }
                else
                {
                    // The search starts from user id 1. The lambda receives the found
                    // organization's id and resolves its service the same way the direct branch
                    // does. The `as` cast yields null when no organization qualified.
                    result = CallFunctionForFirstOrganizations(1,
                        (orgItemId, orgUserId) =>
                        {
                            var o365Org = CreateMicrosoftOnlineService(orgItemId, out var orgMos);
                            return orgMos.GetAzureLocationsForResourceType(o365Org, providerNameSpace, resourceTypeName);
                        }) as AzureLocation[];
                }
                // A null result from the search falls through to the empty array returned at the
                // end.
                if(result != null)
                {
                    return result;
                }

            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_LOCATIONS");
                WriteErrorAndCompleteTask(e);
            }
            return new AzureLocation[] { };
        }

        /// <summary>
        /// Walks the user's packages and each package's Exchange organizations in order. It calls
        /// action for the first organization whose O365 settings have a TenantId and an Azure
        /// SubscriptionId, and returns that call's result. It returns null when none qualifies, and
        /// later organizations are never visited.
        /// </summary>
        private object CallFunctionForFirstOrganizations(int userId, Func<int, int, object> action)
        {
            var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

            var packages = _packageController.Value.GetMyPackages(user.Id);
            foreach (var package in packages)
            {
                var orgs = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                foreach (var org in orgs)
                {
                    var o365Org = _organizationController.Value.GetOrganizationO365Settings(org.Id);
                    // The package is loaded for every organization, but it is used only to pass
                    // the owning user id to action.
                    var orgPackage = _packageController.Value.GetPackage(org.PackageId);
                    if (o365Org != null && o365Org.TenantId != null &&
                        o365Org.OrganizationAzureSettings?.SubscriptionId != null)
                    {
                        return action(org.Id, orgPackage.UserId);                            
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an empty array on any failure.
        /// </summary>
        public AzureResourceGroup[] GetAzureResourceGroups(int itemId)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                return mos.GetAzureResourceGroups(o365Org);
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_RESOURCEGROUPS");
                WriteErrorAndCompleteTask(e);
            }
            return new AzureResourceGroup[] { };
        }

        /// <summary>
        /// Returns an empty array on any failure.
        /// </summary>
        public AzureVirtualNetwork[] GetAzureVirtualNetworks(int itemId, string resourceGroupName)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                return mos.GetAzureVirtualNetworks(o365Org, resourceGroupName);
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_VIRTUAL_NETWORKS");
                WriteErrorAndCompleteTask(e);
            }
            return new AzureVirtualNetwork[] { };
        }

        /// <summary>
        /// Queues the removal as a one-time scheduled task in the organization's package and
        /// returns the value from CreateOneTimeTask. No Azure call happens here.
        /// </summary>
        public int RunAzureADDomainServiceRemoveTask(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup)
        {
            var org = _organizationController.Value.GetOrganization(itemId, false);

            return _schedulerTaskHelper.Value.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_REMOVE_AZURE_DOMAIN_SERVICE", 
                "Remove Azure AD Domain Service: " + managedDomain, new[]
                {
                    new ScheduleTaskParameterInfo
                    {
                        // Every value is stored as a string tagged with its type. For example,
                        // item 17 becomes "17", and the bool flag becomes "True" or "False" from
                        // bool.ToString.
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
                        DataType = ScheduleTaskParameterType.Boolean,
                        ParameterId = "REMOVE_VN_AND_RESOURCEGROUP",
                        ParameterValue = removeVirtualNetwotkAndResourceGroup.ToString()
                    }
                });
        }

        /// <summary>
        /// Queues creation as a one-time scheduled task in the organization's package. Each
        /// argument is stored under its own parameter id, and the managed domain is used in the
        /// task's display name.
        /// </summary>
        public int RunAzureADDomainServiceCreateTask(int itemId, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            var org = _organizationController.Value.GetOrganization(itemId, false);

            return _schedulerTaskHelper.Value.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE",
                "Create Azure AD Domain Service: " + managedDomain, new[]
                {
                    new ScheduleTaskParameterInfo
                    {
                        // Parameter ids are the keys the values are stored under, and the value
                        // strings are the arguments as received.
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
                });
        }

        /// <summary>
        /// logError is passed to the organization lookup and also decides what happens on failure:
        /// log the error under a new task, or rethrow it to the caller.
        /// </summary>
        public void AssignRequiredRolesIfNotExists(int itemId, bool logError = true)
        {
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId, logError);
                if (org == null)
                {
                    throw new ApplicationException("Organization not found");
                }

                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                var o365Org = _organizationController.Value.GetOrganizationO365Settings(itemId);
                // An organization without an Azure subscription id, or with no Azure settings at
                // all, is skipped silently with no task and no error.
                if (string.IsNullOrEmpty(o365Org.OrganizationAzureSettings?.SubscriptionId))
                {
                    return;
                }

                var mosService = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
                // Role assignment is delegated, and the check for existing roles is left to the
                // service call.
                mosService.AssignRequiredRolesIfNotExists(o365Org);
            }
            catch (Exception e)
            {
                // With logging turned on the exception is consumed here, so the caller cannot tell
                // whether the roles were assigned.
                if (logError)
                {
                    _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "ASSIGN_REQUIRED_ROLES");
                    WriteErrorAndCompleteTask(e);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Errors are only written to the task log; the void return gives the caller no signal of
        /// failure.
        /// </summary>
        public void AssignAzureRoleToUser(int itemId, string userPrincipalName, string objectId, string roleName)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                mos.AssignAzureRoleToUser(o365Org, userPrincipalName, objectId, roleName);
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "ASSIGN_AZURE_ROLE_TO_USER");
                WriteErrorAndCompleteTask(e);
            }
        }

        /// <summary>
        /// Errors are only written to the task log; the void return gives the caller no signal of
        /// failure.
        /// </summary>
        public void DeleteAzureRoleFromUser(int itemId, string userPrincipalName, string objectId, string roleName)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                mos.DeleteAzureRoleFromUser(o365Org, userPrincipalName, objectId, roleName);
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "DELETE_AZURE_ROLE_FROM_USER");
                WriteErrorAndCompleteTask(e);
            }
        }

        /// <summary>
        /// Returns the role definitions with Owner, Contributor and Reader first, and an empty
        /// array on failure.
        /// </summary>
        public AzureRoleDefinition[] GetAzureRoleDefinitions(int itemId)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);
                var specRoles = new[] {"Owner", "Contributor", "Reader"};

                // The first sort key is false for the three listed roles and true for all others,
                // and false sorts first. Names are then sorted within each group using exact,
                // case-sensitive matches. For example, Reader, Backup, Owner, Contributor becomes
                // Contributor, Owner, Reader, Backup.
                return mos.GetAzureRoleDefinitions(o365Org).ToList()
                    .OrderBy(role => specRoles.All(r => r != role.RoleName))
                    .ThenBy(role => role.RoleName)
                    .ToArray();
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ROLE_DEFINITIONS");
                WriteErrorAndCompleteTask(e);
                return new AzureRoleDefinition[] { };
            }
        }

        /// <summary>
        /// Returns an empty array from inside the catch block on failure.
        /// </summary>
        public AzureUserRoleAssignment[] GetAzureUserRoleAssignments(int itemId)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                return mos.GetAzureUserRoleAssignments(o365Org);
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_USER_ROLE_ASSIGNMENTS");
                WriteErrorAndCompleteTask(e);
                return new AzureUserRoleAssignment[] { };
            }
        }

        /// <summary>
        /// Expects a task already started by the caller. The finally block completes that task even
        /// if writing the error throws.
        /// </summary>
        public void WriteErrorAndCompleteTask(Exception ex)
        {
            try
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Same result-task pattern as domain service removal. Errors are recorded on the returned
        /// result and not rethrown, and sku, retention and event log names are passed through
        /// unchanged.
        /// </summary>
        public ResultObject CreateOrUpdateAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, SkuNameEnum sku)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>(
                "MICROSOFT_ONLINE_SERVICES", "CREATE_AZURE_OMSWorkspace");
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                mos.CreateOrUpdateAzureOMSWorkspace(o365Org, resourceGroupName, workspaceName, azureLocation,
                    retentionInDays, windowsEventLogNames, sku);
            }
            catch (Exception e)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_CREATE_AZURE_OMSWorkspace", e);
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// Same result-task pattern. The caller checks the returned result for errors, since
        /// exceptions are not rethrown.
        /// </summary>
        public ResultObject RemoveAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>(
                "MICROSOFT_ONLINE_SERVICES", "REMOVE_AZURE_OMSWorkspace");
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                mos.RemoveAzureOMSWorkspace(o365Org, resourceGroupName, workspaceName);
            }
            catch (Exception e)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_AZURE_OMSWorkspace", e);
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first workspace the service lists, or null when there is none or when the
        /// lookup fails.
        /// </summary>
        public AzureOMSWorkspace GetAzureOMSWorkspace(int itemId)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                return mos.GetAzureOMSWorkspaces(o365Org).FirstOrDefault();
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_OMSWorkspace");
                WriteErrorAndCompleteTask(e);
            }
            return null;                                  
        }

        /// <summary>
        /// Returns the workspace's shared keys, or null after any exception.
        /// </summary>
        public AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(int itemId, string resourceGroupName, string workspaceName)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                return mos.GetAzureOmsWorkspaceSharedKeys(o365Org, resourceGroupName, workspaceName);
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GetAzureOmsWorkspaceSharedKeys");
                WriteErrorAndCompleteTask(e);
            }
            return null;
        }

        /// <summary>
        /// Turns collection of one event log on or off for the workspace. Failures are only logged.
        /// </summary>
        public void SetupAzureOmsWorkspaceEventLog(int itemId, string resourceGroupName, string workspaceName, string eventLog, bool on)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                mos.SetupAzureOmsWorkspaceEventLog(o365Org, resourceGroupName, workspaceName, eventLog, on);
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "SetupAzureOmsWorkspaceEventLog");
                WriteErrorAndCompleteTask(e);
            }
        }

        /// <summary>
        /// Returns all workspaces as an array. Unlike the other list methods here, it returns null
        /// rather than an empty array on failure.
        /// </summary>
        public AzureOMSWorkspace[] GetAzureOMSWorkspaces(int itemId)
        {
            try
            {
                var o365Org = CreateMicrosoftOnlineService(itemId, out var mos);

                return mos.GetAzureOMSWorkspaces(o365Org).ToArray();
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_OMSWorkspaces");
                WriteErrorAndCompleteTask(e);
            }
            return null;
        }
    }
}
