namespace TalleRex.Providers.Belnetia
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using global::Belnetia.UnityAPI.SDK.Client;
    using global::Belnetia.UnityAPI.SDK.Client.Console;
    using global::Belnetia.UnityAPI.SDK.Client.Console.Model;
    using global::Belnetia.UnityAPI.SDK.Client.HealthCheck;
    using global::Belnetia.UnityAPI.SDK.Client.SkyStatus;
    using global::Belnetia.UnityAPI.SDK.Client.SkyStatus.Model;

    /// <summary>
    /// Unity Api SDK Client
    /// </summary>
    public class BelnetiaApiClient 
    {
        /// <summary>
        /// Shared by every instance in the process and keyed by client id, source id, API URL,
        /// credentials and scopes; entries are never removed.
        /// </summary>
        private static ConcurrentDictionary<string, UnityAPISDKClient> clients = new ConcurrentDictionary<string, UnityAPISDKClient>();

        protected readonly BelnetiaSettings credentials;

        /// <summary>
        /// The scopes requested by the sdk when creating an instance.
        /// </summary>
        protected readonly string[] scopes;

        /// <summary>
        /// Initializes a new instance of the <see cref="BelnetiaApiClient"/> class.
        /// </summary>
        /// <param name="credentials">credentials.</param>
        /// <param name="scopes">scopes requested.</param>
        public BelnetiaApiClient(BelnetiaSettings credentials, string[] scopes)
        {
            this.credentials = credentials;
            this.scopes = scopes;
        }

        /// <summary>
        /// Verifies settings.
        /// </summary>
        public void VerifySettings()
        {
            AutoRetryWrapper(() =>
            {
                this.VerifySettingsSingle();
            });
        }

        /// <summary>
        /// Gets  the GSM site policies.
        /// </summary>
        public SitePoliciesList GetGSMSitePolicies(string siteId)
        {
            return AutoRetryWrapper(() =>
            {
                return GetGSMSitePoliciesSingle(siteId);
            });
        }

        /// <summary>
        /// Gets the site groups.
        /// </summary>
        /// <param name="siteId">site id.</param>
        /// <returns>a list of groups within that site.</returns>
        public SiteGroupsList GetSiteGroups(string siteId)
        {
            return AutoRetryWrapper(() =>
            {
                return GetSiteGroupsSingle(siteId);
            });
        }

        /// <summary>
        /// Creates the Belnetia site.
        /// </summary>
        /// <param name="site">site instance.</param>
        /// <returns>response with siteid if successful.</returns>
        public string CreateGSMSiteResponse(GsmSite site)
        {
            return AutoRetryWrapper(() =>
            {
                return this.CreateGSMSiteResponseSingle(site);
            });
        }

        /// <summary>
        /// Add site specific admin.
        /// </summary>
        /// <param name="siteId">site Id.</param>
        /// <param name="admins">admin instances.</param>
        public void AddGSMSiteAdmins(string siteId, GSMSiteAdminEditEntry[] admins)
        {
            AutoRetryWrapper(() =>
            {
                this.AddGSMSiteAdminsSingle(siteId, admins);
            });
        }

        /// <summary>
        /// Creates the group.
        /// </summary>
        /// <param name="group">instance.</param>
        /// <param name="siteId">site id.</param>
        public void CreateSiteGroup(SiteGroup group, string siteId)
        {
            AutoRetryWrapper(() =>
            {
                this.CreateSiteGroupSingle(group, siteId);
            });
        }

        /// <summary>
        /// Gets the belnetia site.
        /// </summary>
        /// <param name="siteId">site id.</param>
        /// <returns>belnetia site instance.</returns>
        public Site GetGSMSiteResponse(string siteId)
        {
            return AutoRetryWrapper(() =>
            {
                return this.GetGSMSiteResponseSingle(siteId);
            });
        }

        public IEnumerable<Site> GetGSMSitesResponse()
        {
            return AutoRetryWrapper(() =>
            {
                return this.GetGSMSitesResponseSingle();
            });
        }

        /// <summary>
        /// Gets the site admins.
        /// </summary>
        /// <param name="siteId">site id.</param>
        /// <returns>list of site admins.</returns>
        public IEnumerable<Admin> GetGSMSiteAdminsResponse(string siteId)
        {
            return AutoRetryWrapper(() =>
            {
                return this.GetGSMSiteAdminsResponseSingle(siteId);
            });
        }

        /// <summary>
        /// Deletes the site group.
        /// </summary>
        /// <param name="siteId">site id.</param>
        /// <param name="groupId">group id.</param>
        public void DeleteSiteGroup(string siteId, string groupId)
        {
            AutoRetryWrapper(() =>
            {
                this.DeleteSiteGroupSingle(siteId, groupId);
            });
        }

        /// <summary>
        /// Edits the site.
        /// </summary>
        /// <param name="site">site instance.</param>
        public void EditGSMSiteResponse(GsmSite site)
        {
            AutoRetryWrapper(() =>
            {
                this.EditGSMSiteResponseSingle(site);
            });
        }

        /// <summary>
        /// Edits the site group.
        /// </summary>
        /// <param name="siteId">site id.</param>
        /// <param name="group">group instance.</param>
        /// <param name="inheritance">inheritance.</param>
        public void EditSiteGroup(string siteId, SiteGroup group, int inheritance)
        {
            AutoRetryWrapper(() =>
            {
                this.EditSiteGroupSingle(siteId, group, inheritance);
            });
        }

        /// <summary>
        /// Gets the agents list.
        /// </summary>
        /// <param name="siteId">site id.</param>
        /// <returns>list action.</returns>
        public AgentsList GetAgentsList(string siteId, int pageSize, int pageNr, int noContactDays, bool dispayNoContact, bool displayDeactivated, string filterValue)
        {
            return AutoRetryWrapper(() =>
            {
                return GetAgentsListSingle(siteId, pageSize, pageNr, noContactDays, dispayNoContact, displayDeactivated, filterValue);
            });
        }

        /// <summary>
        /// Gets the site agent.
        /// </summary>
        /// <param name="siteId">site id.</param>
        /// <param name="agentsId">agent id.</param>
        /// <returns>agents list action.</returns>
        public AgentsList GetGSMSiteAgent(string siteId, string agentsId)
        {
            return AutoRetryWrapper(() =>
            {
                return this.GetGSMSiteAgentSingle(siteId, agentsId);
            });
        }

        /// <summary>
        /// Gets the site group.
        /// </summary>
        /// <param name="siteId">site id.</param>
        /// <param name="groupeId">groupe id.</param>
        /// <returns>groups list.</returns>
        public SiteGroupsList GetSiteGroup(string siteId, string groupeId)
        {
            return AutoRetryWrapper(() =>
            {
                return this.GetSiteGroupSingle(siteId, groupeId);
            });
        }

        /// <summary>
        /// Deactivates the GSM site.
        /// </summary>
        /// <param name="siteId">site id.</param>
        public void DeactivateGSMSiteResponse(string siteId)
        {
            AutoRetryWrapper(() =>
            {
                this.DeactivateGSMSiteResponseSingle(siteId);
            });
        }

        /// <summary>
        /// Deactivates the agents.
        /// </summary>
        /// <param name="siteId">site id.</param>
        /// <param name="agentsIdList">agent id list.</param>
        public void DeactivateAgents(string siteId, string[] agentsIdList)
        {
            AutoRetryWrapper(() =>
            {
                this.DeactivateAgentsSingle(siteId, agentsIdList);
            });
        }
        
        /// <summary>
        /// Gets detail about how the agent is set up.
        /// </summary>
        /// <param name="siteId">The site ID that the device belongs to</param>
        /// <param name="machineId">The device ID that we're checking</param>
        /// <returns>Belnetia Agent details</returns>
        public MachineStatus GetMachineStatus(string siteId, string machineId)
        {
            return AutoRetryWrapper(() =>
            {
                return GetMachineStatusSingle(siteId, machineId);
            });
        }

        /// <summary>
        /// Verifies the settings.
        /// </summary>
        private void VerifySettingsSingle()
        {
            // Task.Run moves the async work to the thread pool before blocking on Result, so a
            // caller's synchronization context is not needed to finish it. A failure surfaces as
            // an AggregateException, which the retry wrapper records.
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IHealthCheckClient unityHealthClient = client.GetHealthCheckClient();
            Task.Run(async () => await unityHealthClient.PingAsync()).Wait();
        }

        /// <summary>
        /// creates and authenticate sdk client.
        /// </summary>
        /// <returns>an instance or an exception.</returns>
        private async Task<UnityAPISDKClient> CreateAndAuthenticateSDKClient(string[] scopes)
        {
            // The source id sent to the service is built from this assembly's file version, so it
            // only changes when that version changes. First() throws if the assembly carries no
            // AssemblyFileVersionAttribute.
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), true).OfType<System.Reflection.AssemblyFileVersionAttribute>().First().Version.ToString();
            var sourceId = string.Format("TalleRex/{0}", version);
            // The cache key joins the client id, source id, API URL, credentials and scopes, so an
            // instance only reuses a client authenticated with the same settings.
            string sdkClientKey = string.Join("|", credentials.ClientId, sourceId, credentials.ApiUrl, credentials.ClientSecret, credentials.UserName, credentials.Password, string.Join(",", scopes ?? new string[0]));
            UnityAPISDKClient sdkClient = null;
            // On a miss, authentication runs before the new client is stored. Two threads missing
            // together may both authenticate; TryAdd keeps the first and the other thread still
            // uses its own client for that call.
            if (!clients.TryGetValue(sdkClientKey, out sdkClient))
            {
                // Auth and service endpoints are derived from ApiUrl by appending "/AUTH/" and
                // "/SERVICE/", so ApiUrl is expected without a trailing slash.
                sdkClient = new UnityAPISDKClient(await UnityAPISDKCredentials.CreateFromPasswordAuthenticationAsync(
                                                              authServerBaseUri: this.credentials.ApiUrl + "/AUTH/",
                                                              apiServerBaseUri: this.credentials.ApiUrl + "/SERVICE/",
                                                              clientId: this.credentials.ClientId,
                                                              clientSecret: this.credentials.ClientSecret,
                                                              username: this.credentials.UserName,
                                                              password: this.credentials.Password,
                                                              scopes: scopes,
                                                              userAgentInformation: sourceId,
                                                              cancellationToken: default(CancellationToken)));
                clients.TryAdd(sdkClientKey, sdkClient);
            }
            else
            {
                // Writes back the value that was just read, so the cached entry stays the same.
                clients[sdkClientKey] = sdkClient;
            }

            return sdkClient;
        }
        
        /// <summary>
        /// Gets the agent status GSM response.
        /// </summary>
        private void GetAgentStatusGSMResponse()
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            ISkyStatusClient unityAgentStatusClient = client.GetSkyStatusClient();
            var request = new GetEndpointStatusGSMRequest();
            request.KeyCode = this.credentials.KeyCode;
            GetEndpointStatusGSMResponse response = null;
            var endPoints = new List<EndpointInfo>();
            // Each page's continuation token is copied into the request until the service returns
            // none. If the first call faults, response stays null and the loop condition throws.
            do
            {
                var task = Task.Run(async () => await this.GetAgentStatusGSMAsync(unityAgentStatusClient, request));
                if (!task.IsFaulted)
                {
                    response = task.Result;
                    endPoints.AddRange(task.Result.QueryResults);
                    request.Continuation = response.ContinuationToken;
                }
            }
            while (response.ContinuationToken != null);
        }

        /// <summary>
        /// Gets the agent status GSM asynchronous.
        /// </summary>
        /// <param name="skyClient">The sky client.</param>
        /// <param name="request">The request.</param>
        /// <returns>sky status instance.</returns>
        private async Task<GetEndpointStatusGSMResponse> GetAgentStatusGSMAsync(ISkyStatusClient skyClient, GetEndpointStatusGSMRequest request)
        {
            return await skyClient.GetEndpointStatusGSMAsync(request);
        }

        /// <summary>
        /// Gets the GSM site policies single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        private SitePoliciesList GetGSMSitePoliciesSingle(string siteId)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new GetGSMSitePoliciesRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId
            };
            try
            {
                return ConvertCentre.Get(Task.Run(async () => await this.GetGSMSitePoliciesAsync(consoleClient, request)).Result);
            }
            catch (Exception ex)
            {
                // Task.Result wraps failures in an AggregateException, so one level is unwrapped
                // to log and rethrow the service's own exception. Rethrowing it this way resets
                // its stack trace.
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                Core.Log.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Gets the GSM sites asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>task.</returns>
        private async Task<GetGSMSitesResponse> GetGSMSitesAsync(IConsoleClient consoleClient, GetGSMSitesRequest request)
        {
            return await consoleClient.GetGSMSitesAsync(request);
        }

        /// <summary>
        /// Gets the GSM sites response single.
        /// </summary>
        private IEnumerable<Site> GetGSMSitesResponseSingle()
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new GetGSMSitesRequest()
            {
                GsmKey = this.credentials.KeyCode
            };

            return Task.Run(async () => await this.GetGSMSitesAsync(consoleClient, request)).Result.Sites;
        }

        /// <summary>
        /// Gets the GSM site admins response single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        private IEnumerable<Admin> GetGSMSiteAdminsResponseSingle(string siteId)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new GetGSMSiteAdminsRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId
            };

            return Task.Run(async () => await this.GetGSMSiteAdminsAsync(consoleClient, request)).Result.Admins;
        }

        /// <summary>
        /// Gets the GSM site admins asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>task.</returns>
        private async Task<GetGSMSiteAdminsResponse> GetGSMSiteAdminsAsync(IConsoleClient consoleClient, GetGSMSiteAdminsRequest request)
        {
            return await consoleClient.GetGSMSiteAdminsAsync(request);
        }

        /// <summary>
        /// Adds the GSM site admins single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        /// <param name="admins">The admins.</param>
        private void AddGSMSiteAdminsSingle(string siteId, GSMSiteAdminEditEntry[] admins)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new SetGSMSiteAdminsRequest()
            {
                GsmKey = this.credentials.KeyCode,
                Admins = admins.ToList(),
                SiteId = siteId
            };

            // Reading Result waits for the call and makes it throw on failure; the metadata itself
            // is not used.
            var response = Task.Run(async () => await this.AddGSMSiteAdminsAsync(consoleClient, request)).Result.ResponseMetadata;
        }

        /// <summary>
        /// Adds the GSM site admins asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>response.</returns>
        private async Task<SetGSMSiteAdminsResponse> AddGSMSiteAdminsAsync(IConsoleClient consoleClient, SetGSMSiteAdminsRequest request)
        {
            return await consoleClient.SetGSMSiteAdminsAsync(request);
        }

        /// <summary>
        /// Creates the GSM site asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>response information.</returns>
        private async Task<CreateGSMSiteResponse> CreateGSMSiteAsync(IConsoleClient consoleClient, CreateGSMSiteRequest request)
        {
            return await consoleClient.CreateGSMSiteAsync(request);
        }

        /// <summary>
        /// Creates the belnetia site.
        /// </summary>
        /// <param name="site">GsmSite instance.</param>
        private string CreateGSMSiteResponseSingle(GsmSite site)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new CreateGSMSiteRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteName = site.SiteName,
                Seats = site.DevicesAllowed,
                Comments = site.CompanyComments,
                GlobalPolicies = site.GlobalPolicies,
                GlobalOverrides = site.GlobalOverrides,
                Emails = site.Emails,
            };
            return Task.Run(async () => await this.CreateGSMSiteAsync(consoleClient, request)).Result.SiteId;
        }
        /// <summary>
        /// Gets the GSM site asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>site description.</returns>
        private async Task<GetGSMSiteResponse> GetGSMSiteAsync(IConsoleClient consoleClient, GetGSMSiteRequest request)
        {
            return await consoleClient.GetGSMSiteAsync(request);
        }

        /// <summary>
        /// Gets the GSM site response single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        private Site GetGSMSiteResponseSingle(string siteId)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new GetGSMSiteRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId
            };

            var response = Task.Run(async () => await this.GetGSMSiteAsync(consoleClient, request)).Result;
            // A zero count returns an empty Site rather than throwing. A positive count expects
            // exactly one site, because Single throws when the list holds more than one.
            return response.TotalCount > 0 ?
                response.Sites.Single() :
                 new Site();
        }

        /// <summary>
        /// Edits the GSM site asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>response.</returns>
        private async Task<EditGSMSiteResponse> EditGSMSiteAsync(IConsoleClient consoleClient, EditGSMSiteRequest request)
        {
            return await consoleClient.EditGSMSiteAsync(request);
        }

        /// <summary>
        /// Edits the GSM site response single.
        /// </summary>
        /// <param name="site">The site.</param>
        private void EditGSMSiteResponseSingle(GsmSite site)
        {
            // Scopes are logged both as requested here and as granted by the SDK client below,
            // because a cached client may carry different scopes.
            Core.Log.WriteStart("Edit Belnetia Site started. Name:{0}, Scopes:{1}", site.SiteName, string.Join(",", scopes));
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new EditGSMSiteRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = site.SiteId,
                SiteName = site.SiteName,
                Seats = site.DevicesAllowed,
                Comments = site.CompanyComments,
                GlobalPolicies = site.GlobalPolicies,
                GlobalOverrides = site.GlobalOverrides,
                Emails = site.Emails,
            };

            Core.Log.WriteInfo("Edit Belnetia Site. Name:{0}, Scopes:{1}", site.SiteName, string.Join(",", client.GetSDKCredentials().Scopes));

            // The edit request is polled once a second for at most 10 checks, so it waits about 10
            // seconds before giving up.
            const int requestSec = 1000;
            const int requestTryCount = 10;
            int i = 0;
            var task = Task.Run(async () => await this.EditGSMSiteAsync(consoleClient, request));
            do
            {
                if (task.IsCompleted || task.IsFaulted || task.IsCanceled)
                {
                    break;
                }
                Thread.Sleep(requestSec);
                i++;
            }
            while (i < requestTryCount);

            // Reading task.Result blocks until the edit finishes even when the poll loop has
            // already given up, and it throws if the request failed.
            Core.Log.WriteEnd("Edit Belnetia Site ended. Name:{0}, RequestId:{1}", site.SiteName, task.Result.ResponseMetadata.RequestId);
            if (task.Exception != null)
            {
                throw task.Exception;
            }
        }

        /// <summary>
        /// Deactivates the GSM site asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>response.</returns>
        private async Task<DeactivateGSMSiteResponse> DeactivateGSMSiteAsync(IConsoleClient consoleClient, DeactivateGSMSiteRequest request)
        {
            return await consoleClient.DeactivateGSMSiteAsync(request);
        }

        /// <summary>
        /// Gets the site group single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        /// <param name="groupeId">The groupe identifier.</param>
        private SiteGroupsList GetSiteGroupSingle(string siteId, string groupeId)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new GetGSMSiteGroupRequest()
            {
                GroupId = groupeId,
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId
            };

            try
            {
                // The group response is cast to the groups response type before conversion, so the
                // call depends on that cast being valid for the returned object.
                return ConvertCentre.Get(Task.Run(async () => await this.GetGroupAsync(consoleClient, request)).Result);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                Core.Log.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deactivates the GSM site response single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        private void DeactivateGSMSiteResponseSingle(string siteId)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new DeactivateGSMSiteRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId
            };

            var response = Task.Run(async () => await this.DeactivateGSMSiteAsync(consoleClient, request));
            // Reading Result waits for the deactivation, so a failure throws here instead of
            // passing silently.
            Core.Log.WriteInfo("Deactivate Belnetia Site. SiteId:{0}, RequestId:{1}", siteId, response.Result.ResponseMetadata.RequestId);
        }

        /// <summary>
        /// Gets the agents list single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        private AgentsList GetAgentsListSingle(string siteId, int pageSize, int pageNr, int noContactDays, bool dispayNoContact, bool displayDeactivated, string filterValue)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            // The service is always asked for page 1 with up to 1000 endpoints. The caller's
            // pageSize and pageNr are applied locally after filtering, so endpoints beyond the
            // first 1000 are never listed.
            var request = new GetGSMSiteEndpointsRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId,
                PageSize = 1000,
                PageNr = 1
            };

            // A negative day count is treated as 1. Devices are kept only when more than that many
            // whole days have passed since LastSeen; for example, with 1, a device last seen 1.5
            // days ago is dropped and one seen 2.5 days ago is kept.
            int ncDays = noContactDays < 0 ? 1 : noContactDays;
            if (!displayDeactivated)
            {
                request.Type = "active";
            }

            var endps = Task.Run(async () => await GetAgentsListAsync(consoleClient, request));
            IEnumerable<Endpoint> filtered = endps.Result.Endpoints;
            if (dispayNoContact)
            {
                // A device that has never reported a LastSeen value counts as having no contact.
                filtered = filtered.Where(a => !a.LastSeen.HasValue || (DateTime.Now - a.LastSeen.Value).Days > ncDays);
            }

            if (!string.IsNullOrWhiteSpace(filterValue))
            {
                // Host name matching is a case-insensitive substring test; a null HostName would
                // throw here.
                filtered = filtered.Where(e => e.HostName.IndexOf(filterValue, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            // The total is counted after filtering and before paging, so it reflects every match
            // rather than just the returned page.
            var count = filtered.Count();
            endps.Result.Endpoints = filtered;
            endps.Result.TotalAvailable = count;

            var ret = ConvertCentre.Get(endps.Result);
            int take = pageSize;
            // pageNr is 1-based; for example, pageSize 20 and pageNr 3 skip 40 agents and take the
            // next 20. A pageNr of 0 or below gives a negative skip, which Skip treats as no skip.
            int skip = (pageNr - 1) * pageSize;
            ret.Agents = ret.Agents.Skip(skip).Take(take).ToArray();

            ret.TotalAvailable = count;
            ret.PageSize = pageSize;
            ret.PageNr = pageNr;

            return ret;
        }

        /// <summary>
        /// Creates the site group single.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="siteId">The site identifier.</param>
        private void CreateSiteGroupSingle(SiteGroup group, string siteId)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new CreateGSMSiteGroupRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId,
                GroupDescription = group.GroupDescription,
                GroupName = group.GroupName,
                PolicyId = group.GroupPolicyId,
            };

            try
            {
                Task.Run(async () => await this.CreateGSMSiteGroupAsync(consoleClient, request)).Wait();
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                Core.Log.WriteError(ex);
                throw ex;
            }
        }


        /// <summary>
        /// Gets the site groups single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        private SiteGroupsList GetSiteGroupsSingle(string siteId)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new GetGSMSiteGroupsRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId
            };

            try
            {
                return ConvertCentre.Get(Task.Run(async () => await this.GetGroupsAsync(consoleClient, request)).Result);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                Core.Log.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the site group single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        /// <param name="groupId">The group identifier.</param>
        private void DeleteSiteGroupSingle(string siteId, string groupId)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new DeleteGSMSiteGroupRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId,
                GroupId = groupId
            };

            try
            {
                Task.Run(async () => await this.DeleteGSMSiteGroupAsync(consoleClient, request)).Wait();
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                Core.Log.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Edits the site group single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        /// <param name="group">The group.</param>
        /// <param name="inheritance">The inheritance.</param>
        private void EditSiteGroupSingle(string siteId, SiteGroup group, int inheritance)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new EditGSMSiteGroupRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId,
                GroupDescription = group.GroupDescription,
                GroupId = group.GroupId,
                GroupName = group.GroupName,
                Inheritance = inheritance,
                PolicyId = group.GroupPolicyId,
            };

            try
            {
                Task.Run(async () => await this.EditGSMSiteGroupAsync(consoleClient, request)).Wait();
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                Core.Log.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deactivates the agents single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        /// <param name="agentsIdList">The agents identifier list.</param>
        private void DeactivateAgentsSingle(string siteId, string[] agentsIdList)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new DeactivateEndpointsRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId,
                EndpointsList = (agentsIdList == null || agentsIdList.Length == 0) ? string.Empty : string.Join(",", agentsIdList)
            };

            try
            {
                var task = Task.Run(async () => await this.DeactivateAgentsAsync(consoleClient, request));
                // Reading task.Result waits for the deactivation, so failures reach the catch
                // below. The id list is joined with ';' only for the log line.
                Core.Log.WriteInfo("Deactivate Belnetia Agent. SiteId:{0}, Agents List:{1} RequestId:{2}", siteId, string.Join(";", agentsIdList), task.Result.ResponseMetadata.RequestId);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                Core.Log.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deactivates the agents asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>task.</returns>
        private async Task<DeactivateEndpointsResponse> DeactivateAgentsAsync(IConsoleClient consoleClient, DeactivateEndpointsRequest request)
        {
            return await consoleClient.DeactivateEndpointsAsync(request);
        }

        /// <summary>
        /// Gets the GSM site agent single.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        /// <param name="agentsId">The agents identifier.</param>
        private AgentsList GetGSMSiteAgentSingle(string siteId, string agentsId)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            IConsoleClient consoleClient = client.GetConsoleClient();
            var request = new GetGSMSiteEndpointRequest()
            {
                GsmKey = this.credentials.KeyCode,
                SiteId = siteId,
                EndpointId = agentsId,
            };

            try
            {
                // The single-endpoint response is cast to the endpoints response type before
                // conversion, so the call depends on that cast being valid for the returned
                // object.
                return ConvertCentre.Get(Task.Run(async () => await this.GetGSMSiteEndpointAsync(consoleClient, request)).Result);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                Core.Log.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Gets the dummy agents.
        /// </summary>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>array of devices.</returns>
        private static Endpoint[] GetDummyAgents(int pageSize = 145)
        {
            // A page size of 1000 is replaced by 145 devices; any other size gives that many.
            // Every third device is seen today and the rest 26 days ago.
            return new Endpoint[pageSize == 1000 ? 145 : pageSize].Select((a, i) => new Endpoint()
            {
                AgentVersion = "9.0.13.58",
                EndpointId = Guid.NewGuid().ToString(),
                HostName = $"HostName {i}",
                LastSeen = DateTime.Now.AddDays(i % 3 == 0 ? 0 : -26).ToUniversalTime(),
                FriendlyPCName = "",
                LastInfected = DateTime.Now.AddDays(-26).ToUniversalTime(),
                InfectedNow = DateTime.Now.Ticks % 2 == 0,
                LastScanSeq = DateTime.Now.Ticks.ToString(),
            }).ToArray();
        }

        /// <summary>
        /// Gets the agents list asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>belnetia agent list.</returns>
        private async Task<GetGSMSiteEndpointsResponse> GetAgentsListAsync(IConsoleClient consoleClient, GetGSMSiteEndpointsRequest request)
        {
            return await consoleClient.GetGSMSiteEndpointsAsync(request);
        }

        /// <summary>
        /// Gets the groups asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>list of site groups.</returns>
        private async Task<GetGSMSiteGroupsResponse> GetGroupsAsync(IConsoleClient consoleClient, GetGSMSiteGroupsRequest request)
        {
            return await consoleClient.GetGSMSiteGroupsAsync(request);
        }

        /// <summary>
        /// Gets the group asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>site group.</returns>
        private async Task<GetGSMSiteGroupResponse> GetGroupAsync(IConsoleClient consoleClient, GetGSMSiteGroupRequest request)
        {
            return await consoleClient.GetGSMSiteGroupAsync(request);
        }

        /// <summary>
        /// Edits the GSM site group asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>response.</returns>
        private async Task<EditGSMSiteGroupResponse> EditGSMSiteGroupAsync(IConsoleClient consoleClient, EditGSMSiteGroupRequest request)
        {
            return await consoleClient.EditGSMSiteGroupAsync(request);
        }

        /// <summary>
        /// Creates the GSM site group asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>create group instance.</returns>
        private async Task<CreateGSMSiteGroupResponse> CreateGSMSiteGroupAsync(IConsoleClient consoleClient, CreateGSMSiteGroupRequest request)
        {
            return await consoleClient.CreateGSMSiteGroupAsync(request);
        }

        /// <summary>
        /// Deletes the GSM site group asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>delete group instance.</returns>
        private async Task<DeleteGSMSiteGroupResponse> DeleteGSMSiteGroupAsync(IConsoleClient consoleClient, DeleteGSMSiteGroupRequest request)
        {
            return await consoleClient.DeleteGSMSiteGroupAsync(request);
        }

        /// <summary>
        /// Gets the GSM policies asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>list of policies.</returns>
        private async Task<GetGSMPoliciesResponse> GetGSMPoliciesAsync(IConsoleClient consoleClient, GetGSMPoliciesRequest request)
        {
            return await consoleClient.GetGSMPoliciesAsync(request);
        }

        /// <summary>
        /// Gets the GSM site policies asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>site policy instance.</returns>
        private async Task<GetGSMSitePoliciesResponse> GetGSMSitePoliciesAsync(IConsoleClient consoleClient, GetGSMSitePoliciesRequest request)
        {
            return await consoleClient.GetGSMSitePoliciesAsync(request);
        }

        /// <summary>
        /// Gets the GSM site endpoint asynchronous.
        /// </summary>
        /// <param name="consoleClient">The console client.</param>
        /// <param name="request">The request.</param>
        /// <returns>endpoint instance.</returns>
        private async Task<GetGSMSiteEndpointResponse> GetGSMSiteEndpointAsync(IConsoleClient consoleClient, GetGSMSiteEndpointRequest request)
        {
            return await consoleClient.GetGSMSiteEndpointAsync(request);
        }

        #region MachineStatus
        private MachineStatus GetMachineStatusSingle(string siteId, string machineId)
        {
            var client = Task.Run(async () => await this.CreateAndAuthenticateSDKClient(scopes)).Result;
            ISkyStatusClient skyStatusClient = client.GetSkyStatusClient();
            // The account key code is read through GetGSMSiteResponse, which has its own retry
            // loop. A failure there can cost up to three attempts inside each of this method's
            // three attempts.
            var response = Task.Run(async () => await skyStatusClient.GetEndpointStatusAsync(new GetEndpointStatusRequest()
            {
                KeyCode = this.GetGSMSiteResponse(siteId).AccountKeyCode,
                MachineId = machineId,
                ReturnedInfo = ReturnedInfo.BasicInfo,
            })).Result;

            // An empty result is turned into an exception so the retry wrapper tries again and the
            // caller never gets a status with no data.
            if (response.Count == 0)
            {
                throw new Exception("GetMachineStatus: query result count = 0");
            }

            var endPoints = response.QueryResults.ToList();
            // Only the first result's basic info is mapped; any further results are ignored.
            return new MachineStatus
            {
                BasicInfo = new MachineStatus.MachineStatusBasicInfo()
                {
                    DeviceType = endPoints[0].BasicInfo.DeviceType,
                    ActiveThreats = endPoints[0].BasicInfo.ActiveThreats,
                    AttentionRequired = endPoints[0].BasicInfo.AttentionRequired,
                    Infected = endPoints[0].BasicInfo.Infected,
                    Managed = endPoints[0].BasicInfo.Managed,
                    SKU = endPoints[0].BasicInfo.SKU,
                    PartnerNumber = endPoints[0].BasicInfo.PartnerNumber,
                    StatusRefreshTime = endPoints[0].BasicInfo.StatusRefreshTime,
                    Version = endPoints[0].BasicInfo.Version,
                }
            };
        }
        #endregion

        /// <summary>
        /// Autoretries the wrapper.
        /// </summary>
        /// <param name="action">The action.</param>
        private static TResponse AutoRetryWrapper<TResponse>(Func<TResponse> action)
        {
            // The action runs at most three times: the counter is decremented before each attempt
            // and the loop continues while it stays above zero, so 3 gives attempts at 3→2, 2→1
            // and 1→0. The first success returns immediately and discards earlier exceptions.
            int retryCount = 3;
            var exceptions = new List<Exception>();

            do
            {
                retryCount--;
                try
                {
                    return action.Invoke();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }
            while (retryCount > 0);

           // Exceptions are deduplicated by type name plus message, so three identical failures
           // surface as that one exception rather than an aggregate of three copies. Different
           // failures across attempts are wrapped together in an AggregateException.
           var  retExceptions = exceptions.Distinct(new ExceptionEqualityComparer());

            if (retExceptions.Count() == 1)
            {
                throw retExceptions.First();
            }

            throw new AggregateException("Could not process request", retExceptions);
        }

        /// <summary>
        /// Autoretries the wrapper.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void AutoRetryWrapper(Action action)
        {
            // Same three-attempt rule as the generic overload: attempts at counts 2, 1 and 0,
            // returning on the first call that does not throw.
            int retryCount = 3;
            var exceptions = new List<Exception>();

            do
            {
                retryCount--;
                try
                {
                    action.Invoke();
                    return;
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }
            while (retryCount > 0);

            // Deduplicated with the same comparer as the generic overload, so a repeated identical
            // error is rethrown as a single exception.
            var retExceptions = exceptions.Distinct(new ExceptionEqualityComparer());
            if (retExceptions.Count() == 1)
            {
                throw retExceptions.First();
            }

            throw new AggregateException("Could not process request", retExceptions);
        }

        /// <summary>
        /// Treats two exceptions as equal when their type's simple name and their message match;
        /// the stack trace and inner exceptions are not compared. Two null exceptions are equal,
        /// and null is never equal to a non-null one.
        /// </summary>
        private class ExceptionEqualityComparer : IEqualityComparer<Exception>
        {
            public bool Equals(Exception e1, Exception e2)
            {
                if (e2 == null && e1 == null)
                {
                    return true;
                }
                else if (e1 == null || e2 == null)
                {
                    return false;
                }
                else if (e1.GetType().Name.Equals(e2.GetType().Name) && e1.Message.Equals(e2.Message))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            public int GetHashCode(Exception e)
            {
                // Hashes the same type name and message that Equals compares, so equal exceptions
                // always hash alike. A null exception would throw here.
                return (e.GetType().Name + e.Message).GetHashCode();
            }
        }
    }
}
