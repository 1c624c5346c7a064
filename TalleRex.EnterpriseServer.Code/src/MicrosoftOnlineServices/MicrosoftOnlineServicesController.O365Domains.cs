/*
 * Handles Office 365 domain work for an organization. Most public methods resolve the organization
 * by itemId, load its O365 settings, pick a Microsoft Online service instance from the
 * organization's package, and forward the call to it. Most calls run inside a task-manager task
 * that logs exceptions; the caller then gets null or a ResultObject carrying the error. Verified
 * and synced status is written back through _dataProvider.UpdateDomainMosSettings. The file also
 * queues a one-time full-quota schedule per package and answers whether offers contain given
 * resource groups.
 */
using System.Collections.Generic;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using System;


namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Runs without a task scope or catch block, so any failure from the lookups or the service
        /// call reaches the caller instead of becoming a null result.
        /// </summary>
        public IList<O365DomainDependencyInfo> GetO365DomainDependencies(int itemId, int domainId)
        {
            OrganizationDomainName domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }
            OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            // The service instance is chosen from the organization's PackageId, so two
            // organizations on different packages can be served by different Microsoft Online
            // service instances.
            return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).GetO365DomainDependencies(settings, domain.DomainName);
        }

        public O365DomainInfo GetO365Domain(int itemId, int domainId)
        {
            // The task scope stays open until the using block ends, so the error written in the
            // catch is logged under this task; callers must treat a null return as failure.
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_O365_DOMAIN"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        // This exception is caught just below and logged, so a missing
                        // organization also ends with a null result.
                        throw new NullReferenceException("Organization not found");
                    }
                    OrganizationDomainName domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).GetO365Domain(settings, domain.DomainName);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the tenant's domains as a list, or null on any failure;
        /// SyncOrgDomainsWithO365Domains relies on this method for its input.
        /// </summary>
        public List<O365DomainInfo> GetO365AllTenantDomains(int itemId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_ALL_O365_DOMAINS"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        throw new NullReferenceException("Organization not found");
                    }
                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).GetO365AllTenantDomains(settings).ToList();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
                return null;
            }
        }

        public O365DomainInfo GetO365DefaultDomain(int itemId)
        {
            // Zero or negative ids return null before any task is started or any lookup is made.
            if (itemId <= 0)
                return null;

            // The lookup runs as a delegate handed to the task manager under the
            // GET_O365_DEFAULT_DOMAIN name rather than inside an explicit using and try block.
            return _taskManager.RunActionAndTaskWhenError(MicrosoftOnlineServices, "GET_O365_DEFAULT_DOMAIN", () =>
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException($"Organization not found itemId={itemId}");
                }
                OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                // FirstOrDefault yields null when no tenant domain has IsDefault set; if several
                // do, the first in the order the service returned wins.
                return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).GetO365AllTenantDomains(settings)
                    .FirstOrDefault(d => d.IsDefault);
            });
        }

        /// <summary>
        /// Works from a bare tenant id, with no organization or package involved.
        /// </summary>
        public List<O365DomainInfo> GetO365AllTenantDomainsByTenantId(string tenantId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_ALL_O365_DOMAINS_FOR_TENANT"))
            {
                try
                {
                    // The settings object carries only TenantId; new Guid throws FormatException
                    // on a malformed string, which the catch below logs before returning null.
                    var settings = new OrganizationO365Settings
                    {
                        TenantId = new Guid(tenantId)
                    };

                    // With no package to derive it from, the default service id is used, and 0 is
                    // passed where other methods pass the organization's itemId.
                    int msoServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();
                    return GetMicrosoftOnlineServices(msoServiceId, 0).GetO365AllTenantDomains(settings).ToList();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
                return null;
            }
        }

        public List<DnsRecord> GetO365DomainDnsRecords(int itemId, int domainId)
        {
            
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_O365_DOMAIN_DNS_RECORDS"))
            {
                try
            {
                OrganizationDomainName domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                // Domains whose MosDomainType is None are rejected before the organization lookup
                // or any service call is made.
                if (domain.MosDomainType == MosDomainTypes.None)
                {
                    throw new Exception("Domain is not Office 365 domain");
                }

                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }
                OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosProxy = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                // The domain name is written to the task log before the service call, so a logged
                // failure can be tied to the domain it concerns.
                _taskManager.Write(domain.DomainName);
                // OrderBy is a stable sort: records are grouped by RecordType, and records of the
                // same type keep the order the service returned them in.
                return (mosProxy.GetO365DomainDnsRecords(domain.DomainName, settings).OrderBy(x => x.RecordType)).ToList();
            }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
                return null;
    }

}

        public O365DomainVerificationDns GetO365DomainVerificationDns(int itemId, int domainId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_O365_DOMAIN_VERIFICATION_DNS"))
            {
                try
                {
                    OrganizationDomainName domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                    // Same guard as in GetO365DomainDnsRecords: only domains already marked as
                    // Office 365 domains can ask for verification DNS data.
                    if (domain.MosDomainType == MosDomainTypes.None)
                    {
                        throw new Exception("Domain is not Office 365 domain");
                    }
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        throw new NullReferenceException("Organization not found");
                    }
                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).GetO365DomainVerificationDns(settings, domain.DomainName);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
                return null;
            }
        }

        public ResultObject VerifyO365Domain(int itemId, int domainId)
        {
            // Starts as success; on the normal path it is replaced by the service's own
            // ResultObject.
            var res = new ResultObject
            {
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "VERIFY_O365_DOMAIN"))
            {
                try
                {
                    OrganizationDomainName domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);

                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        res.IsSuccess = false;
                        // The error goes under an empty key, and the method returns before any
                        // service call.
                        res.AddError("", new NullReferenceException("Organization not found"));
                        return res;
                    }
                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    res = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).VerifyO365Domain(settings, domain.DomainName);
                    if (res.IsSuccess)
                    {
                        // The local record is marked verified only when the service reports
                        // success; the stored MosDomainType is kept as it was.
                        _dataProvider.UpdateDomainMosSettings(itemId, domainId, domain.MosDomainType, true);
                    }

                    return res;
                }
                catch (Exception ex)
                {
                    // The error key joins the MicrosoftOnlineServices constant with a suffix
                    // naming this operation.
                    res.AddError(MicrosoftOnlineServices + "_VERIFY_O365_DOMAIN", ex);
                    _taskManager.WriteError(ex);
                }
                return res;
            }
        }

        /// <summary>
        /// Verifies a domain by writing the service's verification value into the domain's own DNS
        /// zone. Order matters: check the package, check the zone, fetch the value, remove old
        /// entries, add the new TXT record, wait, then ask the service for the domain's status.
        /// </summary>
        public ResultObject AutoVerifyO365Domain(int itemId, int domainId)
        {
            var res = new ResultObject
            {
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "AUTO_VERIFY_O365_DOMAIN"))
            {
                try
                {
                    OrganizationDomainName domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                    var zoneItem = _serverController.Value.GetDomain(domainId, false);

                    // A negative result from CheckPackage means the package fails the IsActive
                    // demand; the method returns before the DNS zone is touched.
                    if (_securityContext.CheckPackage(zoneItem.PackageId, DemandPackage.IsActive) < 0)
                    {
                        res.AddError("Package is not active", null);
                        return res;
                    }

                    _taskManager.Write("Getting DNS zone items");

                    // A missing zone item returns early. An item that is not a DnsZone makes the
                    // cast throw, and the catch below records that.
                    if ((DnsZone)_packageController.Value.GetPackageItem(zoneItem.ZoneItemId) == null)
                    {
                        _taskManager.Write("Zone item is null");
                        res.AddError("Unable to get domain dns zone", null);
                        return res;
                    }

                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        res.IsSuccess = false;
                        res.AddError("", new NullReferenceException("Organization not found"));
                        return res;
                    }
                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var mosProxy = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                    // The verification value is fetched before any deletion, so the replacement is
                    // already in hand when old records go.
                    O365DomainVerificationDns mosDns = mosProxy.GetO365DomainVerificationDns(settings, domain.DomainName);

                    // Any record, whatever its type, whose data starts with "MS=" (case-sensitive)
                    // is treated as an earlier verification entry and removed below.
                    IEnumerable<DnsRecord> records = _serverController.Value.GetDnsZoneRecords(domain.DomainId).Where(x => x.RecordData.StartsWith("MS="));

                    _taskManager.Write("Deleting DNS zone items");
                    foreach (DnsRecord record in records)
                    {
                        _serverController.Value.DeleteDnsZoneRecord(domain.DomainId, record.RecordName, record.RecordType, record.RecordData);
                    }

                    // When the service returns no verification data, old entries are still removed
                    // but nothing is added, so the status check below is expected to fail.
                    if (mosDns !=  null)
                    {
                        _taskManager.Write("Verification DNS is null");
                        // The value is written as a TXT record at the zone apex ("@"), prefixed
                        // with "MS=" so the filter above finds it on the next run.
                        _serverController.Value.AddDnsZoneRecord(domain.DomainId, "@", DnsRecordType.TXT, "MS=" + mosDns.Value, 0, 0, 0, 0, 0, 0, null, null);
                    }

                    // Waits one second before asking the service to recheck; a slower DNS update
                    // falls through to the error branch.
                    global::System.Threading.Thread.Sleep(1000);

                    // check
                    O365DomainInfo domainInfo = mosProxy.GetO365Domain(settings, domain.DomainName);
                    // Status true counts as verified; a null domainInfo or a false Status leaves
                    // the stored settings unchanged and adds an error instead.
                    if (domainInfo != null && domainInfo.Status)
                    {
                        _taskManager.Write("Updating status");
                        _dataProvider.UpdateDomainMosSettings(itemId, domainId, domain.MosDomainType, true);
                    }
                    else
                    {
                        res.AddError("Domain verification failed.  The requested CNAME record was not found.  If you have recently updated your DNS settings for this domain, note that there may be a delay before this can be verified.", null);
                    }

                    return res;

                }
                catch (Exception ex)
                {
                    res.AddError(MicrosoftOnlineServices + "_AUTO_VERIFY_O365_DOMAIN", ex);
                    _taskManager.WriteError(ex);
                }
                return res;
            }
        }

        public ResultObject SyncOrgDomainsWithO365Domains(int itemId)
        {
            ResultObject res = new ResultObject
            {
                IsSuccess = true
            };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNC_WITH_O365_DOMAIN"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        res.IsSuccess = false;
                        res.AddError("", new NullReferenceException("Organization not found"));
                        return res;
                    }
                    // This call starts its own task and returns null on failure; enumerating a
                    // null list then throws, and the catch below records it under the SYNC key.
                    List<O365DomainInfo> domains = GetO365AllTenantDomains(itemId);
                    List<OrganizationDomainName> orgDomains = _organizationController.Value.GetOrganizationDomains(itemId, true);
                    foreach (O365DomainInfo o365Domain in domains)
                    {
                        // Names match with ordinal, case-sensitive ==, so "Example.com" and
                        // "example.com" do not pair. O365 domains with no local match, and local
                        // domains absent from the tenant, are left untouched.
                        OrganizationDomainName orgDomain = orgDomains.FirstOrDefault(x => x.DomainName == o365Domain.Name);
                        if (orgDomain != null)
                        {
                            // The service's Authentication value is stored as the domain's MOS
                            // type and its Status as the verified flag, overwriting whatever was
                            // stored.
                            _dataProvider.UpdateDomainMosSettings(itemId, orgDomain.DomainId, o365Domain.Authentication, o365Domain.Status);
                        }
                    }

                    return res;
                }
                catch (Exception ex)
                {
                    res.AddError(MicrosoftOnlineServices + "_SYNC_WITH_O365_DOMAIN", ex);
                    _taskManager.WriteError(ex);
                }
                return res;
            }
        }

        /// <summary>
        /// Queues at most one full-quota schedule per package: a schedule is added only when none
        /// with this task id exists yet.
        /// </summary>
        public void StartSetFullQuotaTask(int packageId)
        {
            string taskId = "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION";

            // Every exception is swallowed, so a failed check or insert leaves no trace in the
            // result and the caller cannot detect it.
            try
            {
                if (!CheckScheduleTaskRun(packageId, taskId))
                {
                    AddScheduleTask(packageId, taskId, "Set Full Quota Subscriptions (Quota changed)");

                    return;
                }
            }
            catch
            {

            }
         
        }

        private bool CheckScheduleTaskRun(int packageId, string taskId)
        {
            var schedules = new List<ScheduleInfo>();
            // The schedules data set is copied row by row into ScheduleInfo objects before
            // scanning.
            ObjectUtils.FillCollectionFromDataSet(schedules, _schedulerController.Value.GetSchedules(packageId));
            foreach (ScheduleInfo scheduleInfo in schedules)
            {
                // An exact TaskId match on any schedule of the package counts as present, whether
                // or not that schedule is enabled or has run.
                if (scheduleInfo.TaskId == taskId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a OneTime schedule due one minute from now, using local DateTime.Now. When no
        /// parameters are passed, params supplies an empty array, so Parameters is never null here.
        /// The id returned by AddScheduleInternal is ignored by StartSetFullQuotaTask.
        /// </summary>
        private int AddScheduleTask(int packageId, string taskId, string taskName, params ScheduleTaskParameterInfo[] scheduleTaskParameters)
        {
            var oneTimeSchedule = new ScheduleInfo
            {
                PackageId = packageId,
                TaskId = taskId,
                ScheduleName = taskName,
                ScheduleTypeId = "OneTime",
                FromTime = new DateTime(2000, 1, 1),
                ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
                Interval = 3600,
                StartTime = DateTime.Now.AddMinutes(1),
                MaxExecutionTime = 3600,
                PriorityId = "Normal",
                Enabled = true,
                MonthDay = 1,
                WeekDays = ScheduleWeekDays.Sunday,
                HistoriesNumber = 0,
                Parameters = scheduleTaskParameters
            };

            return _schedulerController.Value.AddScheduleInternal(oneTimeSchedule);
        }

        public bool CheckMosOfferResourceGroup(string resourceGroup, IEnumerable<string> offerIds)
        {
            // Wraps the single group name in an array so both overloads share one matching
            // routine.
            return CheckMosOfferResourceGroup(new[] { resourceGroup }, offerIds);
        }

        /// <summary>
        /// Queries resource groups offer by offer and stops at the first hit; an empty offerIds
        /// gives false. Example: groups {"A"}, offers o1 with {B} and o2 with {A}: o1 misses, o2
        /// matches, so the result is true after two queries.
        /// </summary>
        public bool CheckMosOfferResourceGroup(IEnumerable<string> resourceGroups, IEnumerable<string> offerIds)
        {
            foreach (var offerId in offerIds)
            {
                if (GetO365OfferResourceGroups(offerId).Exists(x => resourceGroups.Any(r => x.Name == r)))
                {
                    return true;
                }
            }
            return false;
        }

        public List<O365ResourceGroup> GetAllO365ResourceGroups()
        {
            // The array is materialized and mapped inside the using block, before the context is
            // disposed.
            using (var db = _dbContextFactory.Create())
            {
                return EsMapper.ToArray(db.O365ResourceGroups.ToArray(), EsMapper.ToO365ResourceGroup).ToList();
            }
        }

        public List<O365ResourceGroup> GetO365OfferResourceGroups(string offerId)
        {
            // Each call makes one data provider query for the offer and maps the returned data set
            // rows into O365ResourceGroup objects.
            return ObjectUtils.CreateListFromDataSet<O365ResourceGroup>(_dataProvider.GetO365OfferResourceGroups(offerId));
        }
    }
}
