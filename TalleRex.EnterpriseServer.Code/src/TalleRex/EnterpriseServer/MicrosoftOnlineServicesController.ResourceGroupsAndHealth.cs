/*
 * Backs Microsoft Online Services work for hosted organizations: adding service plans to a user
 * license, queuing a one-time full-quota schedule, linking offers to O365 resource groups, and
 * reading tenant service health and incidents. Most methods follow one path: find the organization
 * by item id, get its package's Microsoft Online Services service id, build a provider from that
 * id, and pass the organization's O365 settings to it. SaveO365ResourceGroups, GetHealth and
 * GetIncidentMessages each open a TaskManager task, log failures through WriteError, and close the
 * task in finally. GetHealth holds LockObject while it calls the provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Data;
using TalleRex.Providers;
using TalleRex.Providers.DNS;
using TalleRex.Providers.DomainLookup;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Utils;
using Microsoft.Exchange.ServiceStatus.TenantCommunications.Data;
using TalleRex.Providers.MicrosoftOnlineServices.Graph;
using System.Net.Http;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController
    {
        /// <summary>
        /// Fills license.ServicePlans from the provider for the given user and SKU. The
        /// organization, and so the service, comes from license.ItemId, while the O365 settings
        /// come from the itemId argument. If no organization is found it returns without touching
        /// the license.
        /// </summary>
        public static void FillLicensesWithExtraData(int itemId, string upn, string objectId, O365UserLicense license)
        {
            var organization = OrganizationController.GetOrganization(license.ItemId);
            if (organization == null) return;
            var mos = GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId), 0);
            var settings = OrganizationController.GetOrganizationO365Settings(itemId);
            license.ServicePlans = mos.GetUserO365ServicePlans(upn, objectId, settings, license.SkuId).ToList();
        }
        /// <summary>
        /// Both the existence check and the new schedule use package 1. Any exception is swallowed,
        /// so callers never see a failure from this method.
        /// </summary>
        public static void StartSetFullQuotaTask(int packageId)
        {
            const string taskId = "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION";
            try
            {
                // Skipping the add when a schedule with this task id already exists keeps repeated
                // quota changes from queuing duplicates.
                var scheduleTaskRun = CheckScheduleTaskRun(1, taskId);

                if (!scheduleTaskRun)
                AddScheduleTask(1, taskId, "Set Full Quota Subscriptions (Quota changed)", new ScheduleTaskParameterInfo[0]);
            }
            catch { }
        }

        /// <summary>
        /// Loads every schedule of the package and returns true as soon as one has this exact
        /// TaskId. Enabled state and run status are not checked.
        /// </summary>
        private static bool CheckScheduleTaskRun(int packageId, string taskId)
        {
            var schedules = new List<ScheduleInfo>();

            ObjectUtils.FillCollectionFromDataSet(schedules, SchedulerController.GetSchedules(packageId));
            foreach (var schedule in schedules)
            {
                if (schedule.TaskId == taskId) return true;
            }
            return false;
        }
        /// <summary>
        /// Builds a OneTime schedule that starts one minute from now. FromTime and ToTime span
        /// 00:00:00 to 23:59:59 of a fixed day. The scheduleTaskParameters argument is not placed
        /// on the ScheduleInfo. Returns whatever AddSchedule returns.
        /// </summary>
        private static int AddScheduleTask(int packageId, string taskId, string taskName, params ScheduleTaskParameterInfo[] scheduleTaskParameters)
        {
            return SchedulerController.AddSchedule(new ScheduleInfo
            {
                PackageId = packageId,
                TaskId = taskId,
                ScheduleName = taskName,
                ScheduleTypeId = "OneTime",
                FromTime = new DateTime(2000, 01, 01, 0, 0, 0),
                ToTime = new DateTime(2000, 01, 01, 23, 59, 59),
                Interval = 3600,
                StartTime = DateTime.Now.AddMinutes(1),
                MaxExecutionTime = 3600,
                PriorityId = "Normal",
                Enabled = true,
                WeekMonthDay = 1,
                HistoriesNumber = 0
            });
        }

        /// <summary>
        /// Queries each offer in turn and stops at the first one that has a group with exactly this
        /// name, using case-sensitive string equality. An empty offerIds sequence returns false.
        /// </summary>
        public static bool CheckMosOfferResourceGroup(string resourceGroup, IEnumerable<string> offerIds)
        {
            foreach (var offerId in offerIds)
            {
                var resourceGroups = GetO365OfferResourceGroups(offerId);
                if(resourceGroups.Any(x => x.Name == resourceGroup))
                    return true;
            }
            return false;

        }
        public static List<O365ResourceGroup> GetAllO365ResourceGroups()
        {
            return ObjectUtils.CreateListFromDataSet<O365ResourceGroup>(DataProvider.GetAllO365ResourceGroups());
        }

        public static List<O365ResourceGroup> GetO365OfferResourceGroups(string offerId)
        {
            return ObjectUtils.CreateListFromDataSet<O365ResourceGroup>(DataProvider.GetO365OfferResourceGroups(offerId));
        }
        /// <summary>
        /// Replaces the offer's links. All existing links are removed first, then one link is added
        /// per group Id, so an empty list clears the offer. A null list fails at the foreach after
        /// the removal has already run.
        /// </summary>
        public static void SaveO365ResourceGroups(string offerId, List<O365ResourceGroup> resourceGroups)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SAVE_O365OFFER_RESOURCE_GROUPS");
            try
            {
                // This check runs inside the try, so a null offerId is also passed through
                // WriteError and ends the task.
                if (offerId == null)
                    throw new ArgumentNullException("offerId");

                DataProvider.RemoveAllO365OfferResourceGroups(offerId);

                foreach (var resourceGroup in resourceGroups)
                {
                    DataProvider.AddO365OfferResourceGroup(offerId, resourceGroup.Id);
                }
                
            }
            catch (Exception ex)
            {
                // The value that WriteError returns is what gets thrown here.
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static O365Health GetHealth(int itemId)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_O365_HEALTH");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null) throw new NullReferenceException("Organization not found");
                var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                // GetHealth holds the lock for the provider calls and for the whole projection,
                // including the deferred LINQ queries.
                lock (LockObject)
                {
                    var serviceId = GetMosServiceId(organization.PackageId);
                    var mos = GetMicrosoftOnlineServices(serviceId, itemId);
                    var infoList = mos.GetServiceInformationForTenant(settings, ENGLISH_LOCALE);
                    // Only Incident events are requested, with 7 as the window argument and the
                    // English locale.
                    var incs = mos.GetEventsForTenant(settings, new[] { EventType.Incident }, 7, ENGLISH_LOCALE);
                   // Service names are collected from every information block and deduplicated, so
                   // each service yields one health item.
                   var serviceNames =  infoList.Infos.SelectMany(i => i.ServiceInformations).Select(i => i.ServiceName).Distinct();
                   // Incidents repeated across events are reduced to the first one seen for each
                   // Id.
                   var incidents = incs.Events.SelectMany(e => e.Incidents).GroupBy(e => e.Id).Select(g => g.First()).Cast<Incident>();

                    // An incident appears under every service named in its
                    // AffectedServiceHealthStatus. For example, incident A affecting Exchange and
                    // SharePoint and incident B affecting Exchange give Exchange [A, B] or [B, A]
                    // by newest StartTime, and SharePoint [A]. ToArray forces evaluation while the
                    // lock is still held.
                    return new O365Health
                    {
                        Items = serviceNames.Select(n => new O365HealthItem
                        {
                            ServiceName = n,
                           Incidents = incidents.Where(i => i.AffectedServiceHealthStatus.Any(s => s.ServiceName == n)).OrderByDescending(i => i.StartTime).ToArray()
                        }).ToArray()
                    };
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                // The bare throw rethrows the exception with its original stack trace after it has
                // been logged.
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Fetches the same incident events as GetHealth, without the lock, and returns the first
        /// incident with a matching Id, or null if none matches.
        /// </summary>
        public static Incident GetIncidentMessages(int itemId, string incidentId)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_O365_IncidentMessages");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null) throw new NullReferenceException("Organization not found");
                var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var serviceId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(serviceId, 0);
                var incs = mos.GetEventsForTenant(settings, new[] {EventType.Incident}, 7, ENGLISH_LOCALE);
              return incs.Events.SelectMany(e => e.Incidents).FirstOrDefault(e => e.Id == incidentId);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }

        }

        internal static OrganizationUser GetAccount(int itemId, int accountId)
        {
            return OrganizationController.GetUserGeneralSettings(itemId, accountId);
        }


        /// <summary>
        /// The default value 0 is passed through unchanged to the data provider.
        /// </summary>
        public static bool IsExistsMsolServicesProperties(int serviceId = 0)
        {
            return Singleton<AzureDataProvider>.Inst.IsExistsMsolServicesProperties(serviceId);
        }

        public static void DeleteMsolServicesProperties()
        {
            Singleton<AzureDataProvider>.Inst.DeleteMsolServicesProperties();
        }

        /// <summary>
        /// Visits every package under each of the caller's own spaces. Each distinct
        /// MicrosoftOnlineServices service is added once, in the order first seen. A package whose
        /// lookup throws is skipped, so one failure does not end the scan.
        /// </summary>
        public static ServiceInfo[] GetAllMsolServices(int userId)
        {
            var result = new List<ServiceInfo>();
            var spaces = PackageController.GetMyPackages(MicrosoftOnlineServiceUtils.GetUser(userId).Id);
            foreach (var package in spaces.SelectMany(space => PackageController.GetPackagePackages(space.PackageId, true)))
            {
                try
                {
                    var serviceId = PackageController.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");
                    if (result.All(s => s.ServiceId != serviceId))
                    {
                        var serviceInfo = ServerController.GetServiceInfo(serviceId);
                        if (serviceInfo != null)
                        {
                            result.Add(serviceInfo);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // ignored
                }
            }
            return result.ToArray();
        }

        public static bool IsMfaEnabled(string userPrincipalName)
        {
            try
            {
                // Uses the first MicrosoftOnlineServices service id stored, not one tied to the
                // user. A missing or zero id returns false.
                var azureServiceId = DataProvider.GetFirstServiceId("MicrosoftOnlineServices");
                if (azureServiceId == null || azureServiceId == 0)
                {
                    return false;
                }
                var mos = GetMicrosoftOnlineServices(azureServiceId.Value, 0);
                if (mos == null)
                {
                    return false;
                }

                return mos.IsMfaEnabled(userPrincipalName);
            }
            catch (Exception ex)
            {
                // On failure a task is opened only so the error can be logged, and it is closed
                // straight away. The caller then receives false instead of an exception.
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "IsMfaEnabled");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                return false;
            }
        }
    }
}
