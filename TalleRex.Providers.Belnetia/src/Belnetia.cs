/*
 * Exposes site, admin, group, policy, agent and machine-status operations of a remote console API
 * to the host by reading connection values from ProviderSettings, building a BelnetiaApiClient
 * with a scope array, and forwarding each call to it. Most operations use the console GSM scope,
 * while TestSettings and GetMachineStatus use the wildcard scope. Site and admin reads copy SDK
 * results field by field into provider types. Only GetGSMSites, GetGSMSiteAdmins and
 * ChangeSiteAdminAccessLevel wrap failures in BelnetiaClientAPIException; every other method lets
 * client exceptions reach the caller unchanged.
 */
using System;
using System.Linq;
using Belnetia.UnityAPI.SDK.Client;
namespace TalleRex.Providers.Belnetia
{
    /// <summary>
    /// Provider that wraps the Belnetia Unity console API. Each call builds a new API client from
    /// the current provider settings, so settings changes apply to the next call.
    /// </summary>
    public class Belnetia : HostingServiceProviderBase, IBelnetiaServer
    {
        /// <summary>
        /// Reports the provider as installed unconditionally; no settings or connectivity check
        /// happens here.
        /// </summary>
        public override bool IsInstalled()
        {
            return true;
        }

        public BelnetiaSettings Settings
        {
            get
            {
                // Builds a new settings object on each read, taking every value by key from
                // ProviderSettings at that moment, so two reads give two separate instances and
                // nothing is cached between calls.
                return new BelnetiaSettings
                {
                    ApiUrl = ProviderSettings["ApiUrl"],
                    ClientId = ProviderSettings["ClientId"],
                    ClientSecret = ProviderSettings["ClientSecret"],
                    UserName = ProviderSettings["UserName"],
                    Password = ProviderSettings["Password"],
                    KeyCode = ProviderSettings["KeyCode"]
                };
            }
        }
        /// <summary>
        /// Uses the settings passed in rather than the Settings property, with the wildcard scope;
        /// the check itself is the client's VerifySettings, and any exception from it reaches the
        /// caller unwrapped.
        /// </summary>
        public void TestSettings(BelnetiaSettings settings) {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(settings, allScope);
            apiClient.VerifySettings();
        }
        /// <summary>
        /// Returns one GsmSite per SDK site in the SDK's order, with each site's modules copied
        /// into GsmSitesModule entries carrying type, license type and end date.
        /// </summary>
        public GsmSite[] GetGSMSites() {
            try
            {
                // API and other failures are both wrapped in BelnetiaClientAPIException, with the
                // original as the inner exception; only the message differs. A site whose Modules
                // is null ends up in the general-error branch.
                return new BelnetiaApiClient(Settings, consoleGsmScope).GetGSMSitesResponse().ToList()
                    .ConvertAll(x => new GsmSite
                    {
                        PolicyDescription = x.PolicyDescription,
                        PolicyName = x.PolicyName,
                        PolicyId = x.PolicyId,
                        Description = x.Description,
                        AllKeysExpired = x.AllKeysExpired,
                        GlobalAlerts = x.GlobalAlerts,
                        GlobalOverrides = x.GlobalOverrides,
                        GlobalPolicies = x.GlobalPolicies,
                        CreatedBy = x.CreatedBy,
                        SuspendedBy = x.SuspendedBy,
                        DeactivatedBy = x.DeactivatedBy,
                        CompanyComments = x.CompanyComments,
                        BillingDate = x.BillingDate,
                        Emails = x.Emails,
                        BillingCycle = x.BillingCycle,
                        Device = x.Device,
                        EndDate = x.EndDate,
                        Suspended = x.Suspended,
                        Deactivated = x.Deactivated,
                        MobileSeats = x.MobileSeats,
                        DevicesAllowed = x.DevicesAllowed,
                        AccountKeyCode = x.AccountKeyCode,
                        PCsInfected24 = x.PCsInfected24,
                        TotalEndpoints = x.TotalEndpoints,
                        SiteType = x.SiteType,
                        SiteName = x.SiteName,
                        SiteId = x.SiteId,
                        AccessLevel = x.AccessLevel,
                        Infect = x.Infect,
                        Modules = x.Modules.ToList()
                .ConvertAll(m => new GsmSitesModule
                {
                    Type = m.Type,
                    LicenseType = m.LicenseType,
                    EndDate = m.EndDate
                })
                    })
                    .ToArray();
            }
            catch (global::Belnetia.UnityAPI.SDK.Client.UnityAPIErrorException e)
            {
                // The SDK exception clause must stay before the general Exception clause; in the
                // reverse order the compiler rejects it as unreachable.
                throw new BelnetiaClientAPIException("Belnetia API Error on getting GSM Sites", e);
            }
            catch (Exception e)
            {
                throw new BelnetiaClientAPIException("Undefined Error on getting GSM Sites", e);
            }
            }
        /// <summary>
        /// Maps each admin the client returns for siteId to a GsmAdmin, copying eleven fields
        /// including access level and confirmation state, and keeps the client's order.
        /// </summary>
        public GsmAdmin[] GetGSMSiteAdmins(string siteId)
        {
            try
            {
                return new BelnetiaApiClient(Settings, consoleGsmScope).GetGSMSiteAdminsResponse(siteId).ToList()
                    .ConvertAll(x => new GsmAdmin
                    {
                        UserId = x.UserId,
                        Email = x.Email,
                        FirstName = x.FirstName,
                        LastName = x.LastName,
                        DisplayName = x.DisplayName,
                        MobileTel = x.MobileTel,
                        OfficeTel = x.OfficeTel,
                        UserState = x.UserState,
                        AccessLevel = x.AccessLevel,
                        BRILALINUser = x.BRILALINUser,
                        Confirmed = x.Confirmed
                    })
                .ToArray();
            }
            catch (global::Belnetia.UnityAPI.SDK.Client.UnityAPIErrorException e)
            {
                throw new BelnetiaClientAPIException("Belnetia API Error on getting GSM Site Admins", e);
            }
            catch (Exception e)
            {
                // Any other failure is reported with the "Undefined Error" message, including a
                // null result from the client, which makes ToList throw.
                throw new BelnetiaClientAPIException("Undefined Error on getting GSM Site Admins", e);
            }
        }
        /// <summary>
        /// Sends only UserId and AccessLevel of each entry to the client's AddGSMSiteAdmins call
        /// for the given site; nothing is returned, so success means only that no exception was
        /// thrown.
        /// </summary>
        public void ChangeSiteAdminAccessLevel(string siteId, GsmSiteAdminEditEntry[] admins)
        {
            try
            {
                BelnetiaApiClient belnetiaApiClient = new BelnetiaApiClient(Settings, consoleGsmScope);
                // Copying into a List makes ConvertAll available; a null admins array makes this
                // constructor throw ArgumentNullException, which the general catch below wraps.
                var list = new System.Collections.Generic.List<GsmSiteAdminEditEntry>(admins);
                var arr = list.ConvertAll(x => new global::Belnetia.UnityAPI.SDK.Client.Console.Model.GSMSiteAdminEditEntry
                {
                    UserId = x.UserId,
                    AccessLevel = x.AccessLevel
                })
                    .ToArray();
                belnetiaApiClient.AddGSMSiteAdmins(siteId, arr);
            }
            catch (global::Belnetia.UnityAPI.SDK.Client.UnityAPIErrorException e)
            {
                throw new BelnetiaClientAPIException("Belnetia API Error on change GSM Site Admins", e);
            }
            catch (Exception e)
            {
                throw new BelnetiaClientAPIException("Undefined Error on change GSM Site Admins", e);
            }
        }
        /// <summary>
        /// Passes the provider's GsmSite to the client without mapping and returns the client's
        /// string result; exceptions are not wrapped here.
        /// </summary>
        public string CreateGSMSite(GsmSite site) {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            return apiClient.CreateGSMSiteResponse(site);
        }

        public SiteGroupsList GetSiteGroups(string siteId)
        {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            return apiClient.GetSiteGroups(siteId);
        }
        public void CreateSiteGroup(SiteGroup group, string siteId) {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            apiClient.CreateSiteGroup(group, siteId);
        }

        public void DeleteSiteGroup(string siteId, string groupId)
        {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            apiClient.DeleteSiteGroup(siteId, groupId);
        }

        /// <summary>
        /// The inheritance value is forwarded unchanged; how it is interpreted is up to the
        /// client's EditSiteGroup.
        /// </summary>
        public void EditSiteGroup(string siteId, SiteGroup group, int inheritance)
        {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            apiClient.EditSiteGroup(siteId, group, inheritance);
        }

        /// <summary>
        /// Returns a SiteGroupsList even though one group id is requested, because that is the
        /// shape the client call gives back.
        /// </summary>
        public SiteGroupsList GetSiteGroup(string siteId, string groupId)
        {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            return apiClient.GetSiteGroup(siteId, groupId);
        }


        /// <summary>
        /// Scope arrays handed to the client constructor: the wildcard is used only by TestSettings
        /// and GetMachineStatus, the console GSM scope by every other method.
        /// </summary>
        private string[] allScope = { "*" };
        private string[] consoleGsmScope = { "Console.GSM" };

        public SitePoliciesList GetGSMSitePolicies(string siteId) {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            return apiClient.GetGSMSitePolicies(siteId);
        }
        /// <summary>
        /// Applies the same field mapping as GetGSMSites to a single site but has no try/catch, so
        /// a null response, a null Modules collection, or a client error reaches the caller as its
        /// original exception.
        /// </summary>
        public GsmSite GetGSMSite(string siteId) {
            var value = new BelnetiaApiClient(Settings, consoleGsmScope).GetGSMSiteResponse(siteId);
            var x = value;

            return new GsmSite
            {
                PolicyDescription = x.PolicyDescription,
                PolicyName = x.PolicyName,
                PolicyId = x.PolicyId,
                Description = x.Description,
                AllKeysExpired = x.AllKeysExpired,
                GlobalAlerts = x.GlobalAlerts,
                GlobalOverrides = x.GlobalOverrides,
                GlobalPolicies = x.GlobalPolicies,
                CreatedBy = x.CreatedBy,
                SuspendedBy = x.SuspendedBy,
                DeactivatedBy = x.DeactivatedBy,
                CompanyComments = x.CompanyComments,
                BillingDate = x.BillingDate,
                Emails = x.Emails,
                BillingCycle = x.BillingCycle,
                Device = x.Device,
                EndDate = x.EndDate,
                Suspended = x.Suspended,
                Deactivated = x.Deactivated,
                MobileSeats = x.MobileSeats,
                DevicesAllowed = x.DevicesAllowed,
                AccountKeyCode = x.AccountKeyCode,
                PCsInfected24 = x.PCsInfected24,
                TotalEndpoints = x.TotalEndpoints,
                SiteType = x.SiteType,
                SiteName = x.SiteName,
                SiteId = x.SiteId,
                AccessLevel = x.AccessLevel,
                Infect = x.Infect,
                Modules = x.Modules.ToList()
                .ConvertAll(m => new GsmSitesModule
                {
                    Type = m.Type,
                    LicenseType = m.LicenseType,
                    EndDate = m.EndDate
                })
            };
        }
        public void EditGSMSite(GsmSite site) {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            apiClient.EditGSMSiteResponse(site);
        }
        public void DeactivateGSMSite(string siteId) {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            apiClient.DeactivateGSMSiteResponse(siteId);
        }

        /// <summary>
        /// Only the position of siteId changes on the way to the client: it moves from fourth to
        /// first, and the other arguments keep their relative order.
        /// </summary>
        public AgentsList GetAgentsList(int pageSize, int pageNr, int noContactDays, string siteId, bool dispayNoContact, bool displayDeactivated, string filterValue)
        {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            return apiClient.GetAgentsList(siteId, pageSize, pageNr, noContactDays, dispayNoContact, displayDeactivated, filterValue);
        }
        public void DeactivateEndpoints(string siteId, string[] endpointIDs) {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            apiClient.DeactivateAgents(siteId, endpointIDs);
        }

        /// <summary>
        /// Returns an AgentsList for a single agent id, in whatever form the client provides it.
        /// </summary>
        public AgentsList GetGSMSiteAgentDetail(string siteId, string agentId) {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, consoleGsmScope);

            return apiClient.GetGSMSiteAgent(siteId, agentId);
        }

        /// <summary>
        /// Unlike the other site calls, this builds its client with the wildcard scope.
        /// </summary>
        public MachineStatus GetMachineStatus(string siteId, string machineId)
        {
            BelnetiaApiClient apiClient = new BelnetiaApiClient(Settings, allScope);

            return apiClient.GetMachineStatus(siteId, machineId);
        }
    }
}
