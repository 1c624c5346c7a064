/*
 * Wraps a Veeam Office 365 REST client. The constructor logs in with a password grant and stores a
 * configuration that carries a bearer header, and every API property builds a new API object from
 * that configuration. The paging and error-handling helpers run their calls through a shared retry
 * policy, passing a RefreshToken action in the Polly context that replaces the configuration with
 * one holding a new token. Dispose logs out and logs any failure instead of throwing.
 */
using TalleRex.Desktop.Agent.VeeamO365.Api;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;
using NLog;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public class VeeamO365HttpClient : IDisposable
    {
        /// <summary>
        /// Replaced as a whole on each refresh, so API objects obtained earlier keep the
        /// configuration, and the token, they were built with.
        /// </summary>
        private VeeamO365.Client.Configuration _configuration;
        private readonly string url;
        private readonly string login;
        private readonly string pass;
        private readonly Logger Log = LogManager.GetLogger(typeof(VeeamO365HttpClient).Name);
        public VeeamO365HttpClient(string url, string login, string pass)
        {
            this.url = url;
            this.login = login;
            this.pass = pass;    
            // Authentication runs at construction, so a failed login throws from the constructor.
            RefreshToken();
        }

        private void RefreshToken()
        {
            AuthApi authApi = new AuthApi(url);
            OAuthTokenResponse token = authApi.Token("password", login, pass);
            _configuration = new VeeamO365.Client.Configuration
            {
                BasePath = url,
                DefaultHeader = new Dictionary<string, string>
                 {
                    { "Authorization", "Bearer " + token.AccessToken }
                 }
            };
        }

        public void Dispose()
        {
            try
            {
                // Logs out through the current base path; any exception is logged and swallowed,
                // so Dispose never throws from here.
                var authApi = new AuthApi(_configuration.BasePath);
                authApi.Logout();
            }
            catch (Exception ex)
            {
                Log.Error($"Dispose error {ex}");
            }
        }

        /// <summary>
        /// Each access creates a new API object from the current configuration, so reading the
        /// property after a refresh picks up the new token.
        /// </summary>
        public JobApi Job { get => new JobApi(_configuration); }
        public JobSessionApi JobSession { get => new JobSessionApi(_configuration); }
        public JobSessionLogApi JobSessionLog { get => new JobSessionLogApi(_configuration); }
        public JobSessionObjectsApi JobSessionObjects { get => new JobSessionObjectsApi(_configuration); }  

        public OrganizationGroupApi OrganizationGroup { get => new OrganizationGroupApi(_configuration); }
        public OrganizationUserApi OrganizationUser { get => new OrganizationUserApi(_configuration); }
        public OrganizationSiteApi OrganizationSite { get => new OrganizationSiteApi(_configuration); }
        public OrganizationTeamApi OrganizationTeam { get => new OrganizationTeamApi(_configuration); }
        public OrganizationGroupMemberApi OrganizationGroupMember { get => new OrganizationGroupMemberApi(_configuration); }

        /// <summary>
        /// Fetches pages until the response has no "next" link, advancing the offset by each page's
        /// Limit. With a Limit of 100, the offsets are 0, 100, 200 and so on. A null Limit adds 0,
        /// so the same offset is requested again.
        /// </summary>
        public IEnumerable<T> GetAll<T>(Func<int,IPagedResut<T>> getOffset)
        {
            string logPrefix = "GetAll<"+typeof(T).Name+"> -";
            Log.Info(logPrefix + " called.");
            var results = new List<T>();
            int offset = 0;
            Context context = new Context();
            // One context serves every page request, so each page retry can call the same refresh
            // action.
            context["RefreshToken"] = new Action(() => RefreshToken());
            var pagedResult = ResiliencePolicies.VeeamAuthRetryPolicy.Execute(ctx => {
                Log.Info($"{logPrefix} offset: {offset}");
                var result = getOffset.Invoke(offset);
                Log.Info($"{logPrefix} results count: {result.Results.Count}");
                return result;
            }, context);
            results.AddRange(pagedResult.Results);
            while (pagedResult.Links.ContainsKey("next"))
            {
                offset += pagedResult.Limit.GetValueOrDefault(); 
                // Later pages are fetched without the offset and count logging of the first page.
                pagedResult = ResiliencePolicies.VeeamAuthRetryPolicy.Execute(ctx => getOffset.Invoke(offset), context);

                results.AddRange(pagedResult.Results);
            }

            return results;
        }

        public IEnumerable<T> TryGetAll<T>(Func<int, IPagedResut<T>> getOffset,string errorMessage)
        {
            // GetAll returns a fully built list, so all paging errors surface inside TryGet, which
            // retries the whole paging run and returns an empty sequence on final failure.
            return TryGet(() => GetAll(getOffset), errorMessage);
        }

        public IEnumerable<T> TryGet<T>(Func<IEnumerable<T>> get, string errorMessage)
        {
            try
            {
                Context context = new Context();
                context["RefreshToken"] = new Action(() => RefreshToken());
                // Only exceptions raised while get runs are caught. A lazily evaluated sequence
                // would be enumerated later by the caller, outside this handler.
                return ResiliencePolicies.VeeamAuthRetryPolicy.Execute(ctx => get(), context);
            }
            catch (Exception ex)
            {
                Log.Error(ex, errorMessage + " -> " + ex.Message);
                return Enumerable.Empty<T>();
            }
        }

        public T TryGetOrDefault<T>(Func<T> get, string errorMessage)
        {
            try
            {
                Context context = new Context();
                context["RefreshToken"] = new Action(() => RefreshToken());
                return ResiliencePolicies.VeeamAuthRetryPolicy.Execute(ctx => get(), context);
            }
            catch (Exception ex)
            {
                Log.Error(ex, errorMessage + " -> " + ex.Message);
                // On failure this returns null for reference types and zero for numeric types, so
                // callers cannot tell a failure from a real default value.
                return default(T);
            }
        }
    }
}
