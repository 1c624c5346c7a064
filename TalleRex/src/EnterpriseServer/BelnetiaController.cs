/*
 * Connects hosting packages to a remote Belnetia service and keeps a local site list in step with
 * it. Most public methods turn a package id into a service id with GetBelnetiaServiceId, build a
 * proxy for that service with GetBelnetiaProxy, and pass the call on to it. Site records are also
 * stored locally through BelnetiaDataProvider, and GetCustomerSites reconciles that store against
 * the remote site list on each read. Many operations open a task log entry with StartTask, write
 * failures to it and close it in a finally block. Some of them rethrow errors while others log
 * them and return null, false or 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.Belnetia;
using Belnetia = TalleRex.CoreEsToServerProxy.Proxy.Belnetia;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Common.Filtering;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Dependencies other than the environment helper are held as Lazy wrappers, so each controller
    /// is only resolved the first time its Value is read inside a method.
    /// </summary>
    public class BelnetiaController : Singleton<BelnetiaController>, IBelnetiaController
    {
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IServerController> _serverController;
        private readonly Lazy<ITaskManager> _taskManager;
        #region Constructors
        /// <summary>
        /// Passed to ServiceProviderProxy.Init so that each proxy built by GetBelnetiaProxy is set
        /// up for the current API environment.
        /// </summary>
        private readonly CoreEsToServerProxy.ApiEnviromentHelper _apiEnviromentHelper;

        public BelnetiaController(CoreEsToServerProxy.ApiEnviromentHelper apiEnviromentHelper, Lazy<SecurityContext> securityContext,
            Lazy<IUserController> userController, Lazy<IPackageController> packageController,
            Lazy<IServerController> serverController, Lazy<ITaskManager> taskManager)
        {
            _apiEnviromentHelper = apiEnviromentHelper;
            _userController = userController;
            _securityContext = securityContext;
            _packageController = packageController;
            _serverController = serverController;
            _taskManager = taskManager;
        }
        #endregion

        /// <summary>
        /// Returns true only when the service setting is present and parses as a boolean true. A
        /// missing or empty value gives false. Text such as "yes" makes Convert.ToBoolean throw a
        /// FormatException, which reaches the caller.
        /// </summary>
        public bool ImportBelnetiaSitesAllowed(int packageId)
        {
            int serviceId = GetBelnetiaServiceId(packageId);
            System.Collections.Specialized.StringDictionary serviceSettings = _serverController.Value.GetServiceSettings(serviceId);
            return !string.IsNullOrEmpty(serviceSettings["AllowSitesImport"]) && Convert.ToBoolean(serviceSettings["AllowSitesImport"]);
        }

        /// <summary>
        /// A new proxy is created on every call and bound to the given service id, so no proxy
        /// state is shared between requests.
        /// </summary>
        public Belnetia GetBelnetiaProxy(int serviceId)
        {
            var proxy = new Belnetia();
            ServiceProviderProxy.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId, null);

            return proxy;
        }

        /// <summary>
        /// A failed settings test is recorded as its own short task: start, write the error,
        /// complete. The original exception is then replaced by business error -4400, so callers
        /// see only the code and the details stay in the task log.
        /// </summary>
        public void BelnetiaTestSettings(int serviceId, BelnetiaSettings settings)
        {
            Belnetia proxy = GetBelnetiaProxy(serviceId);
            try
            {
                proxy.TestSettings(settings);
            }
            catch (Exception e)
            {
                _taskManager.Value.StartTask("BELNETIA", "TEST_SETTINGS");
                _taskManager.Value.WriteError(e);
                _taskManager.Value.CompleteTask();

                throw BusinessErrorCodes.Throw(-4400);
            }
        }

        public GsmSite GetBelnetiaGSMSite(int packageId, string siteId)
        {
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);

            return proxy.GetGSMSite(siteId);
        }

        public GsmSite[] GetAllBelnetiaGSMSites(int packageId)
        {
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);

            return proxy.GetGSMSites();
        }

        public GsmAdmin[] GetBelnetiaGSMSiteAdmins(int packageId, string siteId)
        {
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);

            return proxy.GetGSMSiteAdmins(siteId);
        }

        public void ChangeSiteAdminAccessLevel(int packageId, string siteId, GsmSiteAdminEditEntry[] admins)
        {
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);

            proxy.ChangeSiteAdminAccessLevel(siteId, admins);
        }

        /// <summary>
        /// Returns remote sites that are still active and whose SiteId is not already stored
        /// locally. GetSites() is called without a package id here, so a site linked to any package
        /// is left out. The Any lookup makes this quadratic in the two list sizes.
        /// </summary>
        public GsmSite[] GetBelnetiaGSMSitesForImport(int packageId)
        {
            var allSites = GetAllBelnetiaGSMSites(packageId);
            var customerSites = Singleton<BelnetiaDataProvider>.Inst.GetSites();

            return allSites.Where(u => !customerSites.Any(n => n.SiteId == u.SiteId) && u.Deactivated == false).ToArray();
        }

        /// <summary>
        /// TotalCount is the count after filtering but before paging. For example, 25 matches with
        /// startRow 20 and maximumRows 10 give TotalCount 25 and 5 items. Because maximumRows is
        /// passed on, GetCustomerSites also fills endpoint statistics unless it equals
        /// int.MaxValue.
        /// </summary>
        public GsmSitesPaged GetBelnetiaGSMSites(int packageId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {
            _taskManager.Value.StartTask("BELNETIA", "GET_WEB_ROOT_GSM_SITES");
            try
            {

                var allSites = GetCustomerSites(packageId, maximumRows, dispayNoContact: false, displayDeactivated: false);
                var filteredSites = allSites.ApplyFilter(filterColumn, filterValue).ToList();

                return new GsmSitesPaged
                {
                    TotalCount = filteredSites.Count,
                    Items = filteredSites.OrderBy(x => x.SiteName).Skip(startRow).Take(maximumRows).ToList()
                };
            }
            catch (BelnetiaClientAPIException e)
            {
                // Client API errors are logged with their message and, when there is one, their
                // inner exception, before being rethrown.
                _taskManager.Value.WriteError(e.Message);
                if (e.InnerException != null)
                {
                    _taskManager.Value.WriteError(e.InnerException);
                }

                throw e;
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
                throw e;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The quota is checked before anything is created remotely. The id returned by the remote
        /// create is written into the site before the site is stored locally, so the local row
        /// carries the remote id. If the remote call throws, no local record is added.
        /// </summary>
        public string CreateBelnetiaGSMSite(int packageId, GsmSite site)
        {
            //check quota exceed
            if (_packageController.Value.GetPackageQuota(packageId, "Belnetia.SiteNumber").QuotaExhausted)
            {
                throw BusinessErrorCodes.Throw(-4401);
            }

            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);

            site.SiteId = proxy.CreateGSMSite(site);
            Singleton<BelnetiaDataProvider>.Inst.AddSite(packageId, site);
            return site.SiteId;
        }

        /// <summary>
        /// The remote edit runs first. The local update happens only if the remote edit does not
        /// throw.
        /// </summary>
        public void EditBelnetiaGSMSite(int packageId, GsmSite site)
        {
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);

            proxy.EditGSMSite(site);
            Singleton<BelnetiaDataProvider>.Inst.UpdateSite(packageId, site);
        }

        /// <summary>
        /// Each site is handled in list order. Sites already stored for the package are skipped
        /// with a log line. The quota is read again before every insert, so when the quota runs out
        /// partway through, the sites imported before that point stay imported and the rest are
        /// abandoned by the thrown error. A negative result from AddSite is logged and kept as the
        /// return value, so the method returns 0 when every insert succeeds and otherwise the last
        /// negative result.
        /// </summary>
        public int ImportBelnetiaSites(int packageId, List<GsmSite> sites)
        {
            _taskManager.Value.StartTask("BELNETIA", "IMPORT_BELNETIA_SITE", packageId);
            int toRet = 0;
            try
            {
                foreach (GsmSite s in sites)
                {
                    //check if already exist
                    if (Singleton<BelnetiaDataProvider>.Inst.CheckSiteExist(packageId, s.SiteId))
                    {
                        _taskManager.Value.Write("Entry '" + s.SiteName + "' already exists");
                        continue;
                    }

                    if (_packageController.Value.GetPackageQuota(packageId, "Belnetia.SiteNumber").QuotaExhausted)
                    {
                        throw BusinessErrorCodes.Throw(-4401);
                    }

                    //import
                    int result = Singleton<BelnetiaDataProvider>.Inst.AddSite(packageId, s);
                    if (result < 0)
                    {
                        _taskManager.Value.Write("Entry '" + s.SiteName + "' import is failed");
                        toRet = result;
                        continue;
                    }
                    _taskManager.Value.Write("Entry '" + s.SiteName + "' imported");
                }
            }
            catch (Exception e)
            {
                // WriteError returns the exception that is thrown here, so the failure is both
                // logged and passed up the stack.
                throw _taskManager.Value.WriteError(e);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
            return toRet;
        }

        /// <summary>
        /// The group call is forwarded to the proxy with the arguments in (group, siteId) order.
        /// Errors are logged and rethrown, and the task is closed in the finally block.
        /// </summary>
        public void CreateSiteGroup(int packageId, string siteId, SiteGroup group)
        {
            _taskManager.Value.StartTask("BELNETIA", "CREATET_SITE_GROUP_PROPERITES", packageId);

            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);

            try
            {
                proxy.CreateSiteGroup(group, siteId);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The inheritance value is passed to the proxy unchanged.
        /// </summary>
        public void EditSiteGroup(int packageId, string siteId, SiteGroup group, int inheritance)
        {
            _taskManager.Value.StartTask("BELNETIA", "EDIT_SITE_GROUP_PROPERITES", packageId);
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);
            try
            {
                proxy.EditSiteGroup(siteId, group, inheritance);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void DeleteSiteGroup(int packageId, string siteId, string groupId)
        {
            _taskManager.Value.StartTask("BELNETIA", "DELETE_SITE_GROUP", packageId);
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);
            try
            {
                proxy.DeleteSiteGroup(siteId, groupId);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw ex;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the sum of DevicesAllowed over the active sites. Passing int.MaxValue as
        /// maximumRows makes GetCustomerSites skip the per-site endpoint queries. With isRecursive
        /// true and package id 1, sites from every package are counted. Any failure is logged and
        /// the method returns 0.
        /// </summary>
        public int GetBelnetiaSeatsAllowedForCustomer(int packageId)
        {
            _taskManager.Value.StartTask("BELNETIA", "GET_AGENTS_ALLOWED", packageId);
            int toRet = 0;
            try
            {
                toRet = GetCustomerSites(packageId, int.MaxValue, true, displayDeactivated: false, isRecursive: true).Sum(x => x.DevicesAllowed);
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
            return toRet;
        }

        /// <summary>
        /// When deactivateOnBelnetia is false, the site is only removed from the local store and
        /// the remote site is left as it is.
        /// </summary>
        public void DeactivateBelnetiaGSMSite(int packageId, string siteId, bool deactivateOnBelnetia = true)
        {
            if(deactivateOnBelnetia) //if deactivated from WLE
            {
                int serviceId = GetBelnetiaServiceId(packageId);
                Belnetia proxy = GetBelnetiaProxy(serviceId);

                proxy.DeactivateGSMSite(siteId);
            }

            Singleton<BelnetiaDataProvider>.Inst.DeleteSite(packageId, siteId);
        }

        #region Private methods

        /// <summary>
        /// Fetches one page of up to 10000 agents starting at row 1, which maps to page 1. If the
        /// list call failed and returned null, an empty sequence is returned instead, so callers
        /// can count the result without a null check.
        /// </summary>
        private IEnumerable<Agent> GetEndpoints(int packageId, string siteId, bool dispayNoContact, bool displayDeactivated)
        {
            return GetBelnetiaAgentsBySite(packageId, siteId, string.Empty, null, null, 1, 10000, dispayNoContact, displayDeactivated)?.Agents ?? Enumerable.Empty<Agent>();
        }

        /// <summary>
        /// Agents are fetched one page at a time from the remote service. The returned page is then
        /// filtered again locally and ordered by HostName. Any failure, including a pageSize of
        /// zero, is logged and the method returns null.
        /// </summary>
        public AgentsList GetBelnetiaAgentsBySite(int packageId, string siteId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int pageSize, bool dispayNoContact, bool displayDeactivated)
        {
            _taskManager.Value.StartTask("BELNETIA", "GET_ENDPOINTS_LIST", packageId);
            AgentsList toRet = null;
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);
            try
            {
                //count page
                int startPage = startRow / pageSize + 1;

                int noCountactDays = GetNoContactDaysValue();

                //Get list
                toRet = proxy.GetAgentsList(pageSize, startPage, noCountactDays, siteId, dispayNoContact, displayDeactivated, filterValue);

                //Filter list
                Agent[] result = toRet.Agents.ApplyFilter(filterColumn, filterValue).OrderBy(x => x.HostName).ToArray();

                //Apply sorts
                toRet.Agents = result;
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
            return toRet;
        }

        /// <summary>
        /// Returns null when the remote call fails, after writing the error to the task log.
        /// </summary>
        public SitePoliciesList GetSitePolicies(int packageId, string siteId)
        {
            _taskManager.Value.StartTask("BELNETIA", "GET_SITE_POLICIES_LIST", packageId);

            SitePoliciesList toRet = null;
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);
            try
            {
                //Get list
                toRet = proxy.GetGSMSitePolicies(siteId);
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
            return toRet;
        }

        /// <summary>
        /// Returns null on failure, the same way GetSitePolicies does.
        /// </summary>
        public SiteGroupsList GetSiteGroup(int packageId, string siteId, string groupId)
        {
            _taskManager.Value.StartTask("BELNETIA", "GET_SITE_GROUP", packageId);
            SiteGroupsList toRet = null;
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);
            try
            {
                //Get list
                toRet = proxy.GetSiteGroup(siteId, groupId);
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
            return toRet;
        }
        /// <summary>
        /// Filtering and ordering by GroupName happen locally on the full remote list. TotalCount
        /// is overwritten with the filtered length, and startRow, pageSize and sortColumn are not
        /// used. Returns null on failure.
        /// </summary>
        public SiteGroupsList GetSiteGroups(int packageId, string siteId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int pageSize)
        {
            _taskManager.Value.StartTask("BELNETIA", "GET_SITE_GROUPS_LIST", packageId);
            SiteGroupsList toRet = null;
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);
            try
            {
                //Get list
                toRet = proxy.GetSiteGroups(siteId);

                //Filter list
                SiteGroup[] result = toRet.Groups.ApplyFilter(filterColumn, filterValue).OrderBy(x => x.GroupName).ToArray();

                //Apply sorts
                toRet.Groups = result;

                toRet.TotalCount = result.Length;
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
            return toRet;
        }

        /// <summary>
        /// Reads the current user's BelnetiaPolicy settings and returns the configured day count
        /// only when it parses as a positive integer. For example, "30" gives 30, while "0", "-5",
        /// text or a missing value all give -1.
        /// </summary>
        public int GetNoContactDaysValue()
        {
            int user = _securityContext.Value.User.UserId;
            System.Collections.Specialized.StringDictionary settings = _userController.Value.GetUserSettings(user, "BelnetiaPolicy");
            string numberString = settings["BelnetiaNotContactedDaysPolicy"];

            int noContactDays = 0;
            if (Int32.TryParse(numberString, out noContactDays) && noContactDays > 0)
            {
                return noContactDays;
            }

            return -1;
        }

        /// <summary>
        /// Returns true when the remote deactivation completes. On failure the error is logged and
        /// false is returned instead of an exception being thrown.
        /// </summary>
        public bool DeactivateAgents(int packageId, string siteId, string[] agentIDs)
        {
            _taskManager.Value.StartTask("BELNETIA", "DEACTIVATE_ENDPOINTS", packageId);
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);
            try
            {
                proxy.DeactivateEndpoints(siteId, agentIDs);
                return true;
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
            return false;
        }

        /// <summary>
        /// Returns null on failure after logging the error. The finally block still closes the task
        /// after the return value is chosen.
        /// </summary>
        public AgentsList GetGSMSiteAgentDetails(int packageId, string siteId, string agentId)
        {
            _taskManager.Value.StartTask("BELNETIA", "GET_ENDPOINT_DETAIL", packageId);
            int serviceId = GetBelnetiaServiceId(packageId);
            Belnetia proxy = GetBelnetiaProxy(serviceId);
            try
            {
                return proxy.GetGSMSiteAgentDetail(siteId, agentId);
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
                return null;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Two cell formats are registered with the generator first, and their returned indices are
        /// given to the report manager so that its cells point to formats that exist in the
        /// workbook. The three result sets become sheets in list order: the summary, then
        /// no-contact agents, then infected agents.
        /// </summary>
        public MemoryStream GenerateBelnetiaReportExcelData(List<GsmSite> sites)
        {
            try
            {
                var excelReportGenerator = new ExcelReportGenerator();
                BelnetiaReportManager belnetiaReportManager = new BelnetiaReportManager(sites)
                {
                    StyleIndexRed = excelReportGenerator.AddCellFormat(new DocumentFormat.OpenXml.Spreadsheet.CellFormat() { FontId = 4 }), //FontId = 4 = RED
                    StyleIndexBlack = excelReportGenerator.AddCellFormat(new DocumentFormat.OpenXml.Spreadsheet.CellFormat() { FontId = 0 }) //FontId = 0 = BLACK
                };
                var result1 = belnetiaReportManager.GenerateReportExcelData();
                var result2 = belnetiaReportManager.GenerateReportNoContact();
                var result3 = belnetiaReportManager.GenerateReportInfected();

                List<ExcelSheetReportData> toSet = new List<ExcelSheetReportData>
                {
                    new ExcelSheetReportData()
                    {
                        Name = "Belnetia",
                        Columns = result1,
                    },

                    new ExcelSheetReportData()
                    {
                        Name = "No Contact Agents",
                        Columns = result2,
                    },

                    new ExcelSheetReportData()
                    {
                        Name = "Infected Agents",
                        Columns = result3,
                    }
                };

                excelReportGenerator.SetReportData(toSet);
                return excelReportGenerator.Generate();
            }
            catch (Exception ex)
            {
                // This method opens no task, so the error is written to whatever task is current.
                // The logged exception is then rethrown.
                throw _taskManager.Value.WriteError(ex);
            }
        }

        /// <summary>
        /// Package id 1 is special-cased to the first service id known to the data provider. Any
        /// other package looks up its own Belnetia service. A null or zero id means no service is
        /// available, and a plain Exception naming the package is thrown.
        /// </summary>
        private int GetBelnetiaServiceId(int packageId)
        {
            int? serviceId = packageId == 1 ? Singleton<BelnetiaDataProvider>.Inst.GetFirstServiceId() : _packageController.Value.GetPackageServiceId(packageId, "Belnetia");
            if ((serviceId ?? 0) == 0)
            {
                throw new Exception("Service is not installed for package " + packageId);
            }

            return serviceId ?? 0;
        }

        /// <summary>
        /// Reconciles the local site list with the remote one and returns the active sites known to
        /// both, ordered by SiteName. With one local site only that site is fetched remotely,
        /// otherwise every remote site is fetched. With isRecursive and package id 1, the local
        /// list covers all packages. Local records are deleted as a side effect whenever a site is
        /// deactivated or missing remotely, so a read can shrink the local store.
        /// </summary>
        public List<GsmSite> GetCustomerSites(int packageId, int maximumRows, bool dispayNoContact, bool displayDeactivated, bool isRecursive = false)
        {
            //Get list
            List<GsmSite> resultSites = new List<GsmSite>();
            var dbSites = isRecursive && packageId == 1 ? Singleton<BelnetiaDataProvider>.Inst.GetSites() : Singleton<BelnetiaDataProvider>.Inst.GetSites(packageId);
            if (dbSites.Count == 0)
                return resultSites;

            // With exactly one stored site a single remote lookup is used instead of listing every
            // remote site.
            var allSites = dbSites.Count == 1 ? new[] { GetBelnetiaGSMSite(packageId, dbSites[0].SiteId) } : GetAllBelnetiaGSMSites(packageId);

            //Automatic remove sites deactivated on belnetia
            if (allSites.Any(s => s.Deactivated))
            {
                // Only deactivated sites that are also stored locally are removed. The local list
                // is then reloaded so the next steps see the store after deletion.
                var dactivated = allSites.Where(s => s.Deactivated && dbSites.Any(n => n.SiteId == s.SiteId)).ToList();
                if (dactivated.Any())
                {
                    AutomaticRemoveSitesFromDb(dactivated, packageId);

                    // if some child sites have been removed from belnetia console - update dbSites list
                    dbSites = isRecursive && packageId == 1 ? Singleton<BelnetiaDataProvider>.Inst.GetSites() : Singleton<BelnetiaDataProvider>.Inst.GetSites(packageId);
                }
            }

            //Remove deactivated on dataBase
            resultSites = allSites.Where(s => s.Deactivated == false && dbSites.Any(n => n.SiteId == s.SiteId)).ToList();

            //Remove if is not present on belnetia console
            if (dbSites.Any(dbs => resultSites.Any(ws => ws.SiteId.Equals(dbs.SiteId)) == false))
            {
                // Local sites with no active remote match are deleted. Because resultSites is
                // already built from active matches, deleting these does not change the returned
                // list.
                var removable = dbSites.Where(dbs => resultSites.Any(ws => ws.SiteId.Equals(dbs.SiteId)) == false).ToList();
                AutomaticRemoveSitesFromDb(removable, packageId);
            }

            // Endpoint statistics are filled only for paged reads, meaning any maximumRows other
            // than int.MaxValue, and only when the user's no-contact policy is a positive number
            // of days. Otherwise the count fields keep whatever values the remote site objects
            // carry.
            if (maximumRows != int.MaxValue)
            {
                //Get No contact days value
                var user = _securityContext.Value.User.UserId;
                System.Collections.Specialized.StringDictionary settings = _userController.Value.GetUserSettings(user, "BelnetiaPolicy");
                var numberString = settings["BelnetiaNotContactedDaysPolicy"];
                var noContactDays = -1;
                if (Int32.TryParse(numberString, out noContactDays) && noContactDays > 0)
                {
                    //Get No contact endpoints count anyway
                    foreach (var item in resultSites)
                    {
                        // Each site costs two remote list calls: one for active and one for
                        // deactivated endpoints. Both are capped at the 10000 rows that
                        // GetEndpoints requests.
                        var endpointsCollection = GetEndpoints(packageId, item.SiteId, dispayNoContact, displayDeactivated: false);
                        var totalDeactivated = GetEndpoints(packageId, item.SiteId, dispayNoContact, displayDeactivated: true);

                        item.TotalActiveEndpoints = endpointsCollection.Count();
                        item.TotalDeactivatedEndpoints = totalDeactivated.Count();
                        item.TotalEndpoints = item.TotalActiveEndpoints + item.TotalDeactivatedEndpoints;

                        item.TotalActiveInfected = endpointsCollection.Count(x => x.InfectedNow);

                        // An endpoint counts as no-contact when it was never seen or its last
                        // contact is more than the threshold in whole days. With a threshold of
                        // 30, 31 days counts but 30 days and 23 hours does not, because
                        // TimeSpan.Days truncates.
                        item.NoContact = endpointsCollection.Count(a => a.LastSeen == null || (DateTime.Now - a.LastSeen.Value).Days > noContactDays);
                        item.ActiveEndpoints = endpointsCollection.ToArray();
                        item.NoContactEndpoints = endpointsCollection.Where(a => a.LastSeen == null || (DateTime.Now - a.LastSeen.Value).Days > noContactDays).ToArray();
                        item.InfectedEndpoints = endpointsCollection.Where(x => x.InfectedNow).ToArray();
                    }
                }
            }

            return resultSites.OrderBy(x => x.SiteName).ToList();
        }

        /// <summary>
        /// Deletes each listed site from the package's local store in list order. The first failing
        /// delete stops the rest, and that error is logged rather than thrown, so the caller
        /// continues its reconciliation.
        /// </summary>
        private void AutomaticRemoveSitesFromDb(List<GsmSite> toRemove, int packageId)
        {
            _taskManager.Value.StartTask("BELNETIA", "AUTOMATIC_DELETE_SITE", packageId);

            try
            {
                toRemove.ForEach(s => Singleton<BelnetiaDataProvider>.Inst.DeleteSite(packageId,s.SiteId));
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        #endregion
    }
}
