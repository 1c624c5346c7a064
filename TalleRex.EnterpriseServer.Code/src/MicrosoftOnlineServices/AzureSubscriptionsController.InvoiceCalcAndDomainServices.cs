/*
 * Works out Azure invoice lines by netting a consumption report against items already invoiced for
 * the same billing period, maps Azure billing days to calendar-month billing periods, and builds a
 * printable invoice from a stored Azure invoice. It also runs Azure AD Domain Service and Azure
 * resource lookups through a Microsoft Online Services proxy, and queues domain service removal as
 * a scheduled task. The proxy is obtained by resolving the organization, then its package's
 * service id and its O365 settings, and every Azure call takes those settings. Read-only lookups
 * swallow failures and return null or an empty array, logging the error inside a task opened just
 * for that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        /// <summary>
        /// Loads the priced consumption report and the invoice items already stored for the same
        /// organization, year, month and start day, then passes both to the netting overload below.
        /// The margin percent is cast to double because the report API takes a double, and
        /// minUsageStartTimeUtc is passed to both loads so they cover the same usage window.
        /// </summary>
        private List<AzureEcInvoiceItem> CalcNewInvoiceItemsWithUsingConsumptionReport(UnitOfWork unitOfWork, int billingPeriodStartDay,
            InitialDataForInvoicesCalc dataForCalc, DateTime period, DateTime? minUsageStartTimeUtc, bool includeOnlyPartnerInvoices)
        {
            ConsumedReport consumptionReport = _azureDataProvider.GetOrganizationAzureConsumedReport(_systemController,
                dataForCalc.OrganizationItemId, dataForCalc.RateCardId, period.Year, period.Month, billingPeriodStartDay,
                0, (double) dataForCalc.MarginPercent, unitOfWork, minUsageStartTimeUtc,
                _organizationController.Value.GetOrganizationO365Settings(dataForCalc.OrganizationItemId));

            List<AzureEcInvoiceItem> existingInvoiceItemsForPeriod = _azureDataProvider.GetInvoiceItemsForPeriod(dataForCalc.OrganizationItemId,
                period.Year, period.Month, billingPeriodStartDay, unitOfWork, minUsageStartTimeUtc);

            return CalcNewInvoiceItemsUsingConsumptionReport(consumptionReport, existingInvoiceItemsForPeriod, includeOnlyPartnerInvoices);
        }

        /// <summary>
        /// Report items enter as positive amounts and existing invoice items as negated amounts, so
        /// summing per resource leaves only what has not yet been billed. For example, a resource
        /// with report cost 10 and already invoiced cost 7 yields one item with cost 3, and
        /// consumption nets the same way. Groups that net to zero are still returned.
        /// </summary>
        private List<AzureEcInvoiceItem> CalcNewInvoiceItemsUsingConsumptionReport(ConsumedReport consumptionReport,
            List<AzureEcInvoiceItem> existingInvoiceItemsForPeriod, bool includeOnlyPartnerInvoices)
        {
            // Because && binds tighter than ||, a report item passes when it is neither from a
            // partner invoice nor filtered to partner invoices only, or whenever its partner
            // invoice is not yet billed. Null category, subcategory and name become empty strings
            // here, but not for existing items.
            return consumptionReport.ReportItems.Where(item => !item.IsFromPartnerInvoice && !includeOnlyPartnerInvoices || item.PartnerInvoiceNotBilled).Select(item =>
                    new AzureEcInvoiceItem
                    {
                        ResourceId = item.ResourceId.ToLower(),
                        ResourceUri = item.ResourceUri.ToLower(),
                        ResourceCategory = item.ResourceCategory ?? "",
                        ResourceSubcategory = item.ResourceSubcategory ?? "",
                        ResourceName = item.ResourceName ?? "",
                        Unit = item.Unit,
                        Currency = item.Currency,
                        ConsumedBillable = item.Billable,
                        CostRounded = (decimal) item.ExternalPrice,
                        StartDateTime = item.StartDateTime,
                        EndDateTime = item.EndDateTime
                    })
                .Union(existingInvoiceItemsForPeriod
                    .Where(i => !includeOnlyPartnerInvoices || i.PartnerInvoiceItemId > 0)
                    .Select(item =>
                        new AzureEcInvoiceItem
                        {
                            ResourceId = item.ResourceId.ToLower(),
                            ResourceUri = item.ResourceUri.ToLower(),
                            ResourceCategory = item.ResourceCategory,
                            ResourceSubcategory = item.ResourceSubcategory,
                            ResourceName = item.ResourceName,
                            Unit = item.Unit,
                            Currency = item.Currency,
                            ConsumedBillable = -item.ConsumedBillable,
                            CostRounded = -item.CostRounded,
                            StartDateTime = item.EndDateTime,
                            EndDateTime = item.EndDateTime
                        })
                ).GroupBy(
                        item => new
                        {
                            item.ResourceId,
                            item.ResourceUri
                        }, item => item,
                        (ids, items) =>
                            new AzureEcInvoiceItem
                            {
                                ResourceId = ids.ResourceId,
                                ResourceUri = ids.ResourceUri,
                                ResourceCategory = items.Last().ResourceCategory,
                                ResourceSubcategory = items.Last().ResourceSubcategory,
                                ResourceName = items.Last().ResourceName,
                                Unit = items.Last().Unit,
                                Currency = items.Last().Currency,
                                ConsumedBillable = items.Sum(item => item.ConsumedBillable),
                                CostRounded = items.Sum(item => item.CostRounded),
                                StartDateTime = items.Max(item => item.StartDateTime),
                                EndDateTime = items.Max(item => item.EndDateTime)
                            }
                ).ToList();
        }

        /// <summary>
        /// Sorting first means each period's list is in ascending usage start order, since ToLookup
        /// keeps source order within a key. An empty input gives an empty dictionary.
        /// </summary>
        public Dictionary<DateTime, List<UtilizationRecordAzurePlan>> GroupAzurePlanUtilizationRecordsByPeriods(
            List<UtilizationRecordAzurePlan> utilizationRecords, int billingPeriodStartDay)
        {
            return utilizationRecords.OrderBy(record => record.UsageStartTimeUtc).ToLookup(record => GetBillingPeriodForDate(record.UsageStartTimeUtc, billingPeriodStartDay), record => record).ToDictionary(records => records.Key, records => records.ToList());
        }

        /// <summary>
        /// Maps a date to the first day of the month its billing period started in. With start day
        /// 15, day 20 maps to the first of the same month and day 10 to the first of the previous
        /// month. A start day of 1 or less keeps every date in its own month.
        /// </summary>
        private DateTime GetBillingPeriodForDate(DateTime dateTime, int billingPeriodStartDay)
        {
            if (dateTime.Day >= billingPeriodStartDay)
            {
                return new DateTime(dateTime.Year, dateTime.Month, 1);
            }
            // AddMonths handles the year boundary, so a January date before the start day maps to
            // December of the previous year.
            dateTime = dateTime.AddMonths(-1);
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        /// <summary>
        /// Builds the demo PDF from the package controller and hosting environment and returns its
        /// raw bytes.
        /// </summary>
        public byte[] GetDemoPdfDocument()
        {
            DemoPdfGenerator docGenerator = new DemoPdfGenerator();
            return docGenerator.GenerateDocument(_packageController, _hostingEnvironment);
        }

        /// <summary>
        /// Combines three sources: the ecommerce invoice for taxes, the Azure invoice for currency,
        /// date, period and items, and the user for customer and invoice message. The Azure invoice
        /// id is looked up from the ecommerce invoice id first.
        /// </summary>
        public Invoice GetAzureInvoice(int invoiceId, int userId)
        {
            int azureInvoiceId = _azureDataProvider.GetAzureEcInvoiceIdForInvoiceId(invoiceId);
            EcInvoice ecInvoice = _ecommerceDataProvider.GetEcInvoice(userId, invoiceId);
            UserInfoInternal user = _userController.Value.GetUser(userId);
            AzureEcInvoice azureEcInvoice = _azureDataProvider.GetAzureEcInvoice(azureInvoiceId);

            return new Invoice
            {
                IsAzureInvoice = true,
                InvoiceMessage = _userController.Value.GetUserSettings(userId, UserSettings.ECOMMERCE_POLICY)[
                    UserSettings.ECOMMERCE_POLICY_InvoiceMessage],
                BillingPeriod = azureEcInvoice.Comment.Split(',').Last().Trim(),
                Customer = user,
                Currency = azureEcInvoice.Currency,
                Date = azureEcInvoice.AddingTime.Date,
                Number = "Azure-" + invoiceId,
                ShowUnitColumn = true,
                TaxesAmount = ecInvoice.TaxesAmount.GetValueOrDefault(),
                Items = azureEcInvoice.Items.Select(i => new InvoiceItem
                {
                    Unit = i.Unit,
                    Name = i.ResourceName + "/" + i.ResourceCategory,
                    StartDateTime = i.StartDateTime,
                    EndDateTime = i.EndDateTime.AddSeconds(-1),
                    Description = $"{i.ResourceName}/{i.ResourceCategory}/{i.ResourceSubcategory}/{i.Resource}",
                    Quantity = (decimal) i.ConsumedBillable,
                    Amount = i.CostRounded,
                    Price = (decimal) i.Rate
                }).ToList()
            };
        }

        /// <summary>
        /// Records progress in a task named for domain service creation. A missing organization
        /// returns a failed result without calling Azure, while any other failure is logged and
        /// rethrown rather than returned.
        /// </summary>
        public ResultObject CreateAzureADDomainService(int itemId, string azureLocation, string managedDomain, string resourceGroupName,
            string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName,
            string workloadSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            var res = new ResultObject
            {
                IsSuccess = true
            };
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CREATE_AZURE_ADDomainService"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        res.IsSuccess = false;
                        // The first argument is an empty string, unlike the named key used in the
                        // general catch.
                        res.AddError("", new NullReferenceException("Organization not found"));
                        return res;
                    }

                    int mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                    OrganizationO365Settings orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId, itemId);
                    mos.CreateAzureADDomainService(orgSettings, azureLocation, managedDomain, resourceGroupName,
                        virtualNetworkName, virtualNetworkAddressSpace, domainServiceSubnetName,
                        workloadSubnetName, domainServiceSubnetAddressRange, workloadSubnetAddressRange);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown before the general handler so it is not recorded as
                    // a task error.
                    throw;
                }
                catch (Exception ex)
                {
                    res.AddError("MICROSOFT_ONLINE_SERVICES_CREATE_AZURE_ADDomainService", ex);
                    _taskManager.WriteError(ex);
                    // After recording the error on the result and the task, the exception still
                    // propagates, so callers never receive a result carrying this error.
                    throw;
                }

                return res;
            }
        }

        /// <summary>
        /// Any failure, including a missing organization, is logged and turned into a null return;
        /// the task is opened only to hold the error.
        /// </summary>
        public AzureResource GetAzureADDomainService(int itemId)
        {
            try
            {
                OrganizationO365Settings orgSettings = CreateMicrosoftOnlineService(itemId, out var mos);
                return mos.GetAzureADDomainService(orgSettings);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ADDomainService"))
                {
                    WriteErrorAndCompleteTask(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Shared setup for Azure calls: resolves the organization, its package's service id and
        /// its O365 settings, and returns the settings with the proxy through the out parameter. A
        /// missing organization throws ApplicationException, which the read-only callers catch.
        /// </summary>
        public OrganizationO365Settings CreateMicrosoftOnlineService(int itemId, out MicrosoftOnlineServicesProxy mos)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                throw new ApplicationException("Organization not found");
            }

            int mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
            OrganizationO365Settings orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);

            mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId, itemId);
            return orgSettings;
        }

        /// <summary>
        /// Follows the same steps as creation, but a failure other than cancellation is logged and
        /// returned on the result instead of being rethrown.
        /// </summary>
        public ResultObject RemoveAzureADDomainService(int itemId, bool removeVirtualNetwotkAndResourceGroup)
        {
            var res = new ResultObject
            {
                IsSuccess = true
            };
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "REMOVE_AZURE_ADDomainService"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        res.IsSuccess = false;
                        res.AddError("", new NullReferenceException("Organization not found"));
                        return res;
                    }

                    int mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                    OrganizationO365Settings orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId, itemId);
                    mos.RemoveAzureADDomainService(orgSettings, removeVirtualNetwotkAndResourceGroup);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    res.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_AZURE_ADDomainService", ex);
                    _taskManager.WriteError(ex);
                }

                return res;
            }
        }

        /// <summary>
        /// Returns an empty array rather than null on failure, so callers can iterate the result
        /// without a null check.
        /// </summary>
        public AzureLocation[] GetAzureDomainServiceLocations(int itemId)
        {
            try
            {
                OrganizationO365Settings orgSettings = CreateMicrosoftOnlineService(itemId, out var mos);
                return mos.GetAzureDomainServiceLocations(orgSettings);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_DOMAINSERVICE_LOCATIONS"))
                {
                    WriteErrorAndCompleteTask(ex);
                }
            }
            return new AzureLocation[0];
        }

        /// <summary>
        /// A positive item id queries that organization directly. Otherwise the locations come from
        /// the first organization of user 1 that has a tenant and an Azure plan id, as found by
        /// CallFunctionForFirstOrganizations.
        /// </summary>
        public AzureLocation[] GetAzureLocations(int itemId, string providerNameSpace,
            string resourceTypeName)
        {
            try
            {
                if (itemId > 0)
                {
                    OrganizationO365Settings orgSettings = CreateMicrosoftOnlineService(itemId, out var mos);
                    return mos.GetAzureLocationsForResourceType(orgSettings, providerNameSpace, resourceTypeName);
                }
                else
                {
                    var res = CallFunctionForFirstOrganizations(1, (orgItemId, orgUserId) =>
                    {
                        OrganizationO365Settings orgSettings = CreateMicrosoftOnlineService(orgItemId, out var mos);                        
                        return mos.GetAzureLocationsForResourceType(orgSettings, providerNameSpace, resourceTypeName);
                    }) as AzureLocation[];
                    if (res != null)
                    {
                        return res;
                    }
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_LOCATIONS"))
                {
                    WriteErrorAndCompleteTask(ex);
                }
            }
            return new AzureLocation[0];
        }

        /// <summary>
        /// Walks the user's packages and each package's Exchange organizations in order, and runs
        /// the action on the first organization whose O365 settings have a tenant id and a
        /// non-empty Azure plan id. The action gets the organization id and the user id of the
        /// organization's package. Null is returned when none qualifies.
        /// </summary>
        private object CallFunctionForFirstOrganizations(int userId, Func<int, int, object> action)
        {
            var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
            foreach (var package in _packageController.Value.GetMyPackages(user.Id))
            {
                foreach (var org in _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true))
                {
                    var orgSettings = _organizationController.Value.GetOrganizationO365Settings(org.Id);
                    var orgPackage = _packageController.Value.GetPackage(org.PackageId);
                    if (orgSettings != null)
                    {
                        if (orgSettings.TenantId.HasValue)
                        {
                            if (!string.IsNullOrEmpty(orgSettings.OrganizationAzureSettings?.AzurePlanId))
                            {
                                return action(org.Id, orgPackage.UserId);
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same error handling as the other lookups: failures are logged in a task of their own and
        /// an empty array is returned.
        /// </summary>
        public AzureResourceGroup[] GetAzureResourceGroups(int itemId)
        {
            try
            {
                OrganizationO365Settings orgSettings = CreateMicrosoftOnlineService(itemId, out var mos);
                return mos.GetAzureResourceGroups(orgSettings);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_RESOURCEGROUPS"))
                {
                    WriteErrorAndCompleteTask(ex);
                }
            }
            return new AzureResourceGroup[0];
        }

        /// <summary>
        /// Lists the virtual networks in the given resource group, with failures giving an empty
        /// array as above.
        /// </summary>
        public AzureVirtualNetwork[] GetAzureVirtualNetworks(int itemId, string resourceGroupName)
        {
            try
            {
                OrganizationO365Settings orgSettings = CreateMicrosoftOnlineService(itemId, out var mos);
                return mos.GetAzureVirtualNetworks(orgSettings, resourceGroupName);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_VIRTUAL_NETWORKS"))
                {
                    WriteErrorAndCompleteTask(ex);
                }
            }
            return new AzureVirtualNetwork[0];
        }

        /// <summary>
        /// Queues the removal as a one-time task under the organization's package instead of
        /// running it now, and returns the value from CreateOneTimeTask. The scheduled task reads
        /// the managed domain, item id and removal flag back as parameters.
        /// </summary>
        public int RunAzureADDomainServiceRemoveTask(int itemId,
            string managedDomain, bool removeVirtualNetwotkAndResourceGroup)
        {
            var org = _organizationController.Value.GetOrganization(itemId, false);
            return _schedulerController.Value.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_REMOVE_AZURE_DOMAIN_SERVICE", "Remove Azure AD Domain Service: " + managedDomain,
                    new[]
                    {
                        new ScheduleTaskParameterInfo()
                        {
                            // Every parameter value is stored as a string and tagged with its
                            // type; the flag is written by bool.ToString, so as "True" or "False".
                            DataType = ScheduleTaskParameterType.String,
                            ParameterId = "MANAGED_DOMAIN",
                            ParameterValue = managedDomain                            
                        },
                        new ScheduleTaskParameterInfo()
                        {
                            DataType = ScheduleTaskParameterType.Int32,
                            ParameterId = "ITEM_ID",
                            ParameterValue = itemId.ToString()
                        },
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.Boolean,
                            ParameterId = "REMOVE_VN_AND_RESOURCEGROUP",
                            ParameterValue = removeVirtualNetwotkAndResourceGroup.ToString()
                        }
                    }, int.MaxValue, 5
                );
        }
    }
}
