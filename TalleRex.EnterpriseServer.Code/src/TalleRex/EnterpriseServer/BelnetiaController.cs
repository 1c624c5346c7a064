/*
 * Connects hosting packages to sites on a remote Belnetia service, keeping a local site table in
 * BelnetiaDataProvider in step with it. Each public operation turns a package id into a service id
 * with GetBelnetiaServiceId, builds a fresh proxy with GetBelnetiaProxy and calls the remote
 * service. Where it changes a site, it then updates the local table. GetCustomerSites reconciles
 * the two sides by deleting local rows for sites that are deactivated or missing remotely, and it
 * can fill in per-site agent counters that the paged listing and the Excel report rely on. Many
 * operations are wrapped in TaskManager StartTask/CompleteTask for logging. Several read methods
 * log failures and return null, false or 0, while the write and import paths rethrow.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TalleRex.Server.Client;
using TalleRex.Providers.Belnetia;
using TalleRex.Providers.Common;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Base.Common.Filtering;
using TalleRex.Providers;
using System.IO;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Exposed as a singleton with no instance fields, so every call gets its state from the
	/// package id, the proxy and the data provider.
	/// </summary>
	public class BelnetiaController: Singleton<BelnetiaController>, IBelnetiaController
	{
        #region ImportSites
        /// <summary>
        /// Import is allowed only when the service setting AllowSitesImport is non-empty and parses
        /// as true. Convert.ToBoolean throws a FormatException for text other than "true" or
        /// "false" in any letter case.
        /// </summary>
        public bool ImportBelnetiaSitesAllowed(int packageId)
        {
            StringDictionary svcSettings = ServerController.GetServiceSettings(GetBelnetiaServiceId(packageId));
            return (!String.IsNullOrEmpty(svcSettings["AllowSitesImport"])) && Convert.ToBoolean(svcSettings["AllowSitesImport"]);
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Builds a new proxy on every call and binds it to the given service id through
        /// ServiceProviderProxy.Init, so no proxy is shared between requests.
        /// </summary>
        public static TalleRex.Providers.Belnetia.Belnetia GetBelnetiaProxy(int serviceId)
        {
            TalleRex.Providers.Belnetia.Belnetia belnetia = new TalleRex.Providers.Belnetia.Belnetia();
            ServiceProviderProxy.Init(belnetia, serviceId);
            return belnetia;
        }
        #endregion

        /// <summary>
        /// On success no task is recorded. A task is opened only inside the catch, to log the
        /// failure, and the caller then gets business error -4400 instead of the original
        /// exception.
        /// </summary>
        public void BelnetiaTestSettings(int serviceId, BelnetiaSettings settings)
        {
            try
            {
                Belnetia service = GetBelnetiaProxy(serviceId);
                service.TestSettings(settings);
                return;
            }
            catch (Exception error)
            {
                TaskManager.StartTask("BELNETIA", "TEST_SETTINGS");
                TaskManager.WriteError(error);
                TaskManager.CompleteTask();
                throw BusinessErrorCodes.Throw(-4400, false);
            }
        }
        /// <summary>
        /// Reads one site straight from the remote service. The local table is neither checked nor
        /// changed.
        /// </summary>
        public GsmSite GetBelnetiaGSMSite(int packageId, string siteId)
        {
            return GetBelnetiaProxy(GetBelnetiaServiceId(packageId)).GetGSMSite(siteId);
        }
        /// <summary>
        /// Returns every site the remote service reports, including deactivated ones, whether or
        /// not any package owns them.
        /// </summary>
        public GsmSite[] GetAllBelnetiaGSMSites(int packageId)
		{
            GsmSite[] GsmSites = GetBelnetiaProxy(GetBelnetiaServiceId(packageId)).GetGSMSites();
            return GsmSites;
        }
        public GsmAdmin[] GetBelnetiaGSMSiteAdmins(int packageId, string siteId)
        {
            return GetBelnetiaProxy(GetBelnetiaServiceId(packageId)).GetGSMSiteAdmins(siteId);
        }
        public void ChangeSiteAdminAccessLevel(int packageId, string siteId, GsmSiteAdminEditEntry[] admins)
        {
            GetBelnetiaProxy(GetBelnetiaServiceId(packageId)).ChangeSiteAdminAccessLevel(siteId, admins);
        }

        /// <summary>
        /// Offers for import only remote sites that are not deactivated and whose SiteId is absent
        /// from the local table. GetSites() with no argument covers every package, so a site owned
        /// by another package is not offered either.
        /// </summary>
        public GsmSite[] GetBelnetiaGSMSitesForImport(int packageId)
        {
            GsmSite[] allSites = GetAllBelnetiaGSMSites(packageId);
            List<GsmSite> customerSites = Singleton<BelnetiaDataProvider>.Inst.GetSites();
            return allSites.Where(u => !customerSites.Any(n => n.SiteId == u.SiteId) && !u.Deactivated).ToArray();
        }

        /// <summary>
        /// Pages the reconciled customer sites in memory. maximumRows is passed on to
        /// GetCustomerSites, so unless it equals Int32.MaxValue the agent counters are computed for
        /// every site before paging. Rows are ordered by SiteName.
        /// </summary>
        public GsmSitesPaged GetBelnetiaGSMSites(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            TaskManager.StartTask("BELNETIA", "GET_WEB_ROOT_GSM_SITES");

            try
            {
                var Items = GetCustomerSites(packageId, maximumRows, false, false);
                // Materialized once, so the total count and the page are both taken from the same
                // filtered list.
                var Filtered = Items.ApplyFilter(filterColumn, filterValue).ToList();
                var Result = new GsmSitesPaged();
                // TotalCount is the filtered count taken before Skip/Take. For example, 25 matches
                // with startRow 20 and maximumRows 10 give TotalCount 25 and five items.
                Result.TotalCount = Filtered.Count;
                Result.Items = Filtered
                    .OrderBy(x => x.SiteName)
                    .Skip(startRow)
                    .Take(maximumRows)
                    .ToList();
                return Result;
            }
            catch (Providers.Belnetia.BelnetiaClientAPIException exception)
            {
                // Client API failures log their message and then the inner exception, if there is
                // one. Both catches rethrow, and the finally block closes the task in every case.
                TaskManager.WriteError(exception.Message, new string[] { });
                if (exception.InnerException != null)
                    TaskManager.WriteError(exception.InnerException);

                throw exception;
            }
            catch (Exception exception) {
                TaskManager.WriteError(exception);
                throw exception;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Checks the quota before any remote call, so a package at its limit gets business error
        /// -4401 and nothing is created remotely.
        /// </summary>
        public string CreateBelnetiaGSMSite(int packageId, GsmSite site)
        {
            if (PackageController.GetPackageQuota(packageId, "Belnetia.SiteNumber").QuotaExhausted)
            {
                throw BusinessErrorCodes.Throw(-4401, false);
            }

            var belnetia = GetBelnetiaProxy(GetBelnetiaServiceId(packageId));
            // The remote service assigns the id. It is written into the site before the local
            // insert so that the local row stores the same SiteId.
            site.SiteId = belnetia.CreateGSMSite(site);

            Singleton<BelnetiaDataProvider>.Inst.AddSite(packageId, site);

            return site.SiteId;
        }

        /// <summary>
        /// The remote edit runs first. If it throws, the local row is left unchanged.
        /// </summary>
        public void EditBelnetiaGSMSite(int packageId, GsmSite site)
        {
            GetBelnetiaProxy(GetBelnetiaServiceId(packageId)).EditGSMSite(site);
            Singleton<BelnetiaDataProvider>.Inst.UpdateSite(packageId, site);
        }

        /// <summary>
        /// Imports the sites one by one. The result is 0 when every site was added or skipped, and
        /// otherwise the last negative code returned by AddSite.
        /// </summary>
        public int ImportBelnetiaSites(int packageId, List<GsmSite> sites)
        {
            TaskManager.StartTask("BELNETIA", "IMPORT_BELNETIA_SITE", packageId);
            int result = 0;

            try
            {                 
                foreach (var sitess in sites)
                {
                    // Sites whose SiteId the package already has are logged and skipped. They do
                    // not count against the quota here.
                    if (Singleton<BelnetiaDataProvider>.Inst.CheckSiteExist(packageId, sitess.SiteId))
                    {
                        TaskManager.Write(string.Format("Entry '{0}' already exists", sitess.SiteName));
                        continue;
                    }
                    //check quotas
                    if (PackageController.GetPackageQuota(packageId, "Belnetia.SiteNumber").QuotaExhausted)
                    {
                        // The quota is checked again before each insert. When it is exhausted
                        // partway through, the exception ends the loop, sites already added stay
                        // in the table, and the error is logged and rethrown.
                        throw BusinessErrorCodes.Throw(-4401, false);
                    }

                    var res = Singleton<BelnetiaDataProvider>.Inst.AddSite(packageId, sitess);
                    // A negative return from AddSite marks a failed insert. The loop goes on with
                    // the next site rather than stopping.
                    if (res < 0)
                    {
                        //has errors  
                        TaskManager.Write("Entry '" + sitess.SiteName + "' import is failed");
                        result = res;
                    }
                    else
                        TaskManager.Write("Entry '" + sitess.SiteName + "' imported");
                }
            }
            catch (Exception ex)
            {
                // WriteError returns the exception to throw, so the failure is both logged and
                // rethrown, and the finally block still completes the task.
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }            
            return result;
        }

        /// <summary>
        /// Creates, edits and deletes site groups only on the remote service. None of these three
        /// methods touches the local table, and each logs and rethrows failures.
        /// </summary>
        public void CreateSiteGroup(int packageId, string siteId, SiteGroup group)
        {
            TaskManager.StartTask("BELNETIA", "CREATET_SITE_GROUP_PROPERITES", packageId);
            var belnetia = GetBelnetiaProxy(GetBelnetiaServiceId(packageId));

            try
            {
                belnetia.CreateSiteGroup(group, siteId);
            }
            catch (Exception exception)
            {
                TaskManager.WriteError(exception);
                throw exception;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// inheritance is passed through to the proxy unchanged.
        /// </summary>
        public void EditSiteGroup(int packageId, string siteId, SiteGroup group, int inheritance)
        {
            TaskManager.StartTask("BELNETIA", "EDIT_SITE_GROUP_PROPERITES", packageId);
            var belnetia = GetBelnetiaProxy(GetBelnetiaServiceId(packageId));

            try
            {
                belnetia.EditSiteGroup(siteId, group, inheritance);
            }
            catch (Exception exception)
            {
                TaskManager.WriteError(exception);
                throw exception;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public void DeleteSiteGroup(int packageId, string siteId, string groupId)
        {
            TaskManager.StartTask("BELNETIA", "DELETE_SITE_GROUP", packageId);
            var belnetia = GetBelnetiaProxy(GetBelnetiaServiceId(packageId));

            try
            {
                belnetia.DeleteSiteGroup(siteId, groupId);
            }
            catch (Exception exception)
            {
                TaskManager.WriteError(exception);
                throw exception;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Sums DevicesAllowed over the reconciled sites. Any failure is logged and the method
        /// returns 0.
        /// </summary>
        public int GetBelnetiaSeatsAllowedForCustomer(int packageId)
        {
            TaskManager.StartTask("BELNETIA", "GET_AGENTS_ALLOWED", packageId);
            int AgentsAllowed = 0;

            try
            {
                // Int32.MaxValue skips the agent-counter pass in GetCustomerSites. isRecursive
                // true means package 1 reads the sites of all packages from the local table.
                AgentsAllowed = GetCustomerSites(packageId, Int32.MaxValue, true, false,true).Sum(x => x.DevicesAllowed);
            }            
            catch (Exception exception)
            {
                TaskManager.WriteError(exception);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return AgentsAllowed;
        }

        /// <summary>
        /// The local row is always deleted. The remote deactivation runs first, and only when
        /// deactivateOnBelnetia is true, so a remote failure leaves the local row in place.
        /// </summary>
        public void DeactivateBelnetiaGSMSite(int packageId, string siteId, bool deactivateOnBelnetia = true)
        {
            // deactivate site
            if (deactivateOnBelnetia)
            {
                GetBelnetiaProxy(GetBelnetiaServiceId(packageId)).DeactivateGSMSite(siteId);
            }
            //delete site from database
            Singleton<BelnetiaDataProvider>.Inst.DeleteSite(packageId, siteId);
        }
        
        /// <summary>
        /// Returns list of agents according to filter params
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="siteId"></param>
        /// <param name="dispayNoContact"></param>
        /// <returns></returns>
        private IEnumerable<Agent> GetEndpoints(int packageId, string siteId, bool dispayNoContact, bool displayDeactivated)
        {
            // Asks for one large page. startRow 1 with pageSize 10000 gives page 1/10000 + 1 = 1,
            // so up to 10000 agents are returned. Filter and sort are left empty.
            return GetBelnetiaAgentsBySite(packageId, siteId, string.Empty, null, null, 1, 10000, dispayNoContact, displayDeactivated).Agents;
        }

        /// <summary>
        /// Returns null when anything inside the try fails, including a pageSize of 0, after
        /// logging the error to the task.
        /// </summary>
        public AgentsList GetBelnetiaAgentsBySite(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, 
            int startRow, int pageSize, bool dispayNoContact, bool displayDeactivated)
        {
            TaskManager.StartTask("BELNETIA", "GET_ENDPOINTS_LIST", packageId);
            AgentsList Result = null;
            var belnetia = GetBelnetiaProxy(GetBelnetiaServiceId(packageId));

            try
            {
                // Converts a zero-based row offset into a one-based page number. For example,
                // startRow 20 with pageSize 10 gives page 3, and startRow 25 gives page 3 as well.
                var page = (startRow / pageSize) + 1;

                // -1 is sent when the user has no valid positive no-contact policy.
                var noContactDays = GetNoContactDaysValue();                
                
                Result = belnetia.GetAgentsList(pageSize, page, noContactDays, siteId, dispayNoContact, displayDeactivated, filterValue);

                // Filtering and sorting by HostName happen locally, on the page the service
                // returned.
                var orderResult = Result.Agents.ApplyFilter(filterColumn, filterValue).OrderBy(x => x.HostName).ToArray();
                Result.Agents = orderResult;
            }
            catch (System.Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return Result;
        }

        /// <summary>
        /// Returns null when the remote call fails, after logging the error.
        /// </summary>
        public SitePoliciesList GetSitePolicies(int packageId, string siteId)
        {
            TaskManager.StartTask("BELNETIA", "GET_SITE_POLICIES_LIST", packageId);
            SitePoliciesList Result = null;
            var belnetia = GetBelnetiaProxy(GetBelnetiaServiceId(packageId));

            try
            {
                Result = belnetia.GetGSMSitePolicies(siteId);
            }
            catch (System.Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return Result;
        }

        /// <summary>
        /// Returns null on failure, like the other read methods here.
        /// </summary>
        public SiteGroupsList GetSiteGroup(int packageId, string siteId, string groupId)
        {
            TaskManager.StartTask("BELNETIA", "GET_SITE_GROUP", packageId);

            SiteGroupsList result = null;
            var belnetia = GetBelnetiaProxy(GetBelnetiaServiceId(packageId));

            try
            {
                result = belnetia.GetSiteGroup(siteId, groupId);
            }
            catch (Exception exception)
            {
                TaskManager.WriteError(exception);
            }
            finally
            {
                TaskManager.CompleteTask();
            }

            return result;
        }

        /// <summary>
        /// Fetches all groups of the site, then filters and orders them by GroupName locally.
        /// TotalCount is set to the number of groups left after the filter.
        /// </summary>
        public SiteGroupsList GetSiteGroups(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize)
        {
            TaskManager.StartTask("BELNETIA", "GET_SITE_GROUPS_LIST", packageId);
            SiteGroupsList Result = null;
            var belnetia = GetBelnetiaProxy(GetBelnetiaServiceId(packageId));

            try
            {
                Result = belnetia.GetSiteGroups(siteId);
                var orderResult = Result.Groups.ApplyFilter(filterColumn, filterValue).OrderBy(x => x.GroupName).ToArray();

                Result.Groups = orderResult;
                Result.TotalCount = orderResult.Count();
            }
            catch (System.Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return Result;
        }

        /// <summary>
        /// Reads the current user's BelnetiaNotContactedDaysPolicy setting. A missing, non-numeric,
        /// zero or negative value gives -1. For example, "14" gives 14 and "0" gives -1.
        /// </summary>
        public int GetNoContactDaysValue()
        {
            // get no contact policy value
            var policyValue = UserController.GetUserSettings(SecurityContext.User.UserId, "BelnetiaPolicy")["BelnetiaNotContactedDaysPolicy"];

            int days = 0;
            if (!int.TryParse(policyValue, out days) || days <= 0)
                return -1;
            return days;
        }

        /// <summary>
        /// Returns true only when the remote call did not throw. Failures are logged and give
        /// false.
        /// </summary>
        public bool DeactivateAgents(int packageId, string siteId, string[] agentIDs)
        {
            TaskManager.StartTask("BELNETIA", "DEACTIVATE_ENDPOINTS", packageId);
            bool Result = false;
            var belnetia = GetBelnetiaProxy(GetBelnetiaServiceId(packageId));

            try
            {
                belnetia.DeactivateEndpoints(siteId, agentIDs);
                Result = true;
            }
            catch (System.Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return Result;
        }

        public AgentsList GetGSMSiteAgentDetails(int packageId, string siteId, string agentId)
        {
            TaskManager.StartTask("BELNETIA", "GET_ENDPOINT_DETAIL", packageId);            

            var belnetia = GetBelnetiaProxy(GetBelnetiaServiceId(packageId));
            try
            {
                // Returning from inside try still runs the finally block, so the task is completed
                // on success as well.
                return belnetia.GetGSMSiteAgentDetail(siteId, agentId);
            }
            catch (System.Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            // Reached only after a logged failure.
            return null;
        }

        /// <summary>
        /// Builds a three-sheet Excel workbook from the given sites. It uses the endpoint arrays
        /// and counters on each site, which GetCustomerSites fills only when the no-contact policy
        /// is positive and maximumRows is not Int32.MaxValue.
        /// </summary>
        public static MemoryStream GenerateBelnetiaReportExcelData(List<GsmSite> sites)
        {
            try
            {
                ExcelReportGenerator reportGenerator = new ExcelReportGenerator();

                // Registers two cell formats, one with FontId 4 and one with FontId 0. The
                // returned style indexes are handed to the report manager as StyleIndexRed and
                // StyleIndexBlack.
                uint StyleIndexRed =  reportGenerator.AddCellFormat(
                    new CellFormat() 
                    {
                        FontId = 4
                    });
                uint StyleIndexBlack = reportGenerator.AddCellFormat(
                    new CellFormat() 
                    {
                        FontId = 0
                    });

                BelnetiaReportManager belnetia = new BelnetiaReportManager(sites)
                {
                    StyleIndexRed = StyleIndexRed,
                    StyleIndexBlack = StyleIndexBlack
                };

                // Each call produces the column data for one sheet. They are placed in the list
                // below in this order.
                IEnumerable<ExcelSheetColumn> dataGrid = belnetia.GenerateReportExcelData();
                IEnumerable<ExcelSheetColumn> dataGridNoContact = belnetia.GenerateReportNoContact();
                IEnumerable<ExcelSheetColumn> dataGridInfected = belnetia.GenerateReportInfected();

                // Sheet order is fixed: the main report, then no-contact agents, then infected
                // agents.
                List<ExcelSheetReportData> data = new List<ExcelSheetReportData>()
                {
                    new ExcelSheetReportData()
                    {
                        Name = "Belnetia",
                        Columns = dataGrid
                    },
                    new ExcelSheetReportData()
                    {
                        Name = "No Contact Agents",
                        Columns = dataGridNoContact
                    },
                    new ExcelSheetReportData()
                    {
                        Name = "Infected Agents",
                        Columns = dataGridInfected
                    }
                };

                reportGenerator.SetReportData(data);

                return reportGenerator.Generate();
            }
            catch (Exception ex)
            {
                // Failures are logged through TaskManager and rethrown. No task is started here,
                // so logging relies on whatever task the caller has open.
                throw TaskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Resolves the service id for a package, throwing when no service can be found.
        /// </summary>
        private static int GetBelnetiaServiceId(int packageId)
        {
            // Package 1 takes the first service id known to the data provider. Any other package
            // uses its own "Belnetia" service assignment.
            int? serviceId = packageId == 1
                ? Singleton<BelnetiaDataProvider>.Inst.GetFirstServiceId()
                : PackageController.GetPackageServiceId(packageId, "Belnetia");

            // Both null and 0 count as not installed.
            if (serviceId.GetValueOrDefault() == 0)
            {
                throw new Exception("Service is not installed for package " + packageId);
            }

            return serviceId.GetValueOrDefault();
        }

        /// <summary>
        /// Returns the package's active sites as reported by the remote service, sorted by
        /// SiteName. Local rows for sites that are deactivated or missing remotely are deleted
        /// along the way. maximumRows is used only as a switch: Int32.MaxValue skips the agent
        /// counters.
        /// </summary>
        public List<GsmSite> GetCustomerSites(int packageId, int maximumRows, bool dispayNoContact, bool displayDeactivated, bool isRecursive = false)
        {
            List<GsmSite> resultSites = new List<GsmSite>();
            // With isRecursive true, package 1 reads the sites of every package. Otherwise only
            // the given package's sites are read.
            var dbSites = isRecursive && packageId == 1 
                ? Singleton<BelnetiaDataProvider>.Inst.GetSites() 
                : Singleton<BelnetiaDataProvider>.Inst.GetSites(packageId);

            // With no local sites, no remote call is made and an empty list is returned.
            if (dbSites.Count == 0)
                return resultSites;

            GsmSite[] belnetiaSites;

            // With exactly one local site only that site is fetched remotely. With more, every
            // remote site is fetched and matched against the local list below.
            if (dbSites.Count <= 1)
            {
                belnetiaSites = new GsmSite[] { GetBelnetiaGSMSite(packageId, dbSites[0].SiteId) };
            }
            else
            {
                belnetiaSites = GetAllBelnetiaGSMSites(packageId);
            }

            // check if exists deactivated belnetiasites   
            if (belnetiaSites.Any(s => s.Deactivated))
            {
                // Only deactivated sites that also exist locally are removed, and the local list
                // is then reloaded so the following steps see the deletions.
                var deactivatedWrs = belnetiaSites.Where(s => s.Deactivated && dbSites.Any(n => n.SiteId == s.SiteId)).ToList();
                if (deactivatedWrs.Any())
                {         
                    AutomaticRemoveSitesFromDb(deactivatedWrs, packageId);
                    dbSites = isRecursive && packageId == 1 
                        ? Singleton<BelnetiaDataProvider>.Inst.GetSites() 
                        : Singleton<BelnetiaDataProvider>.Inst.GetSites(packageId);
                }
            }

            // Keeps remote sites that are active and present locally. Remote sites unknown to the
            // local table are dropped.
            resultSites = belnetiaSites.Where(s => s.Deactivated == false && dbSites.Any(n => n.SiteId == s.SiteId)).ToList();

            #region Check lost sites (if were deleted on belnetia we need to delete it in our DB)
            // Any local site with no active remote match is deleted. For example, local ids A, B
            // and C against active remote A leave a result of A and delete B and C.
            if (dbSites.Any(dbs => (!resultSites.Any(ws => ws.SiteId.Equals(dbs.SiteId)))))
            {
                AutomaticRemoveSitesFromDb(dbSites.Where(dbs => (!resultSites.Any(ws => ws.SiteId.Equals(dbs.SiteId)))).ToList(), packageId);
            }
            #endregion

            // The counter pass calls the remote service twice per site, so callers that need only
            // site data pass Int32.MaxValue.
            if (maximumRows != Int32.MaxValue)
            {
                #region Get Agents counters
                // get contact policy value
                var policyValue = UserController.GetUserSettings(SecurityContext.User.UserId, "BelnetiaPolicy")["BelnetiaNotContactedDaysPolicy"];
                int noContactDays = -1;

                // Counters are filled only for a parsable positive policy value. Otherwise the
                // site counters and endpoint arrays stay as the remote service returned them.
                if (int.TryParse(policyValue, out noContactDays) && noContactDays > 0)
                {
                    foreach (var site in resultSites)
                    {
                        // get active and deactivated agents
                        var activeAgents = GetEndpoints(packageId, site.SiteId, dispayNoContact, false);
                        // Both lists use the same dispayNoContact flag and differ only in the
                        // deactivated flag. TotalEndpoints is their sum.
                        var deactivatedEndpoints = GetEndpoints(packageId, site.SiteId, dispayNoContact, true);

                        site.TotalActiveEndpoints = activeAgents.Count();
                        site.TotalDeactivatedEndpoints = deactivatedEndpoints.Count();
                        site.TotalEndpoints = site.TotalActiveEndpoints + site.TotalDeactivatedEndpoints;

                        site.TotalActiveInfected = activeAgents.Count(x => x.InfectedNow);
                        // An agent counts as no-contact when it has never been seen or more whole
                        // days than the policy have passed. With a 30-day policy, 31 days counts
                        // and exactly 30 does not.
                        site.NoContact = activeAgents.Count(a=>(!a.LastSeen.HasValue || (DateTime.Now - a.LastSeen.Value).Days > noContactDays));

                        site.ActiveEndpoints = activeAgents.ToArray();
                        site.NoContactEndpoints = activeAgents.Where(a => (!a.LastSeen.HasValue || (DateTime.Now - a.LastSeen.Value).Days > noContactDays)).ToArray();
                        site.InfectedEndpoints = activeAgents.Where(x => x.InfectedNow).ToArray();
                    }
                }
                #endregion
            }

            // The final order is by SiteName.
            return resultSites.OrderBy(x => x.SiteName).ToList();
        }

        #region For customer reattach / detele

        /// <summary>
        /// Deletes the given sites from the local table under their own task. An exception stops
        /// the remaining deletions and is logged, not rethrown.
        /// </summary>
        private static void AutomaticRemoveSitesFromDb(List<GsmSite> toRemove, int packageId)
        {
            TaskManager.StartTask("BELNETIA", "AUTOMATIC_DELETE_SITE", packageId); 

            try
            {
                // Each deletion uses the passed packageId, not an id taken from the site record.
                toRemove.ForEach(s =>
                {
                    Singleton<BelnetiaDataProvider>.Inst.DeleteSite(packageId, s.SiteId);
                });
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }
        #endregion
	}
}
