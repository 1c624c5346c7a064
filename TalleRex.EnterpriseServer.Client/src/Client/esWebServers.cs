/*
 * Client-side proxy for the esWebServers service: each public method builds a request body from
 * its arguments, sends it through the inherited SendPostRequestAsync to the address
 * EnviromentHelper.GetUri gives for its "esWebServers/<name>" path, and returns the response Data.
 * None of the methods reads or writes a field, so each call stands alone, and the only order rule
 * inside a method is that IsSuccess is tested before anything else is done with the response.
 * Bodies come in three shapes: a bare value such as an id or a string, an anonymous object whose
 * property names become the wire field names, or a whole model object such as WebSite,
 * SharedSSLFolder or SSLCertificate. Operations with no result use the non-generic send overload
 * and read nothing but IsSuccess. Some pairs of calls only make sense together on the server side,
 * such as a background Let's Encrypt start followed by status reads keyed by the same serviceId
 * and iisSiteName.
 */
using System.Data;
using System.Net.Sockets;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using System.Security.Cryptography.X509Certificates;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using System.Data.Common;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Web;
using TalleRex.Providers.Base.ResultObjects;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Each public operation comes in two forms that post to the same "esWebServers/&lt;name&gt;"
    /// path with the same body. Any change to a path, a field name or a result type must be made in
    /// both forms, or the blocking and async callers will end up talking to different server
    /// contracts.
    /// </summary>
    public partial class esWebServers : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Blocking form. RunSync waits on the async request on the calling thread. A failed
        /// response is turned into an exception, so a returned value always comes from a successful
        /// response.
        /// </summary>
        public UserSettings GetWebPolicy(int userId)
        {
            // The user id is posted as the whole body, not wrapped in a named field. The server
            // route has to accept a bare value for this call.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<UserSettings, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetWebPolicy"), userId));
            // This check must stay before the Data read. On failure, Data is not read at all, and
            // the exception from the response is thrown instead.
            if (!response.IsSuccess)
            {
                // GetException supplies the thrown object, so the exception type that callers have
                // to catch is decided by the response class and not here. The blocking form throws
                // it from this line, after RunSync has already handed back the response.
                throw response.GetException();
            }
            // No null check or copy is made here. A successful response whose payload is empty
            // reaches the caller as whatever Data holds.
            return response.Data;
        }

        /// <summary>
        /// Async twin of GetWebPolicy. It uses the same path and body, but awaits the request
        /// instead of blocking.
        /// </summary>
        public async Task<UserSettings> GetWebPolicyAsync(int userId)
        {
            // There is no ConfigureAwait, so the code after this await resumes on the captured
            // synchronization context, if there is one. The success test that follows is the same
            // one the blocking form makes.
            var response = await SendPostRequestAsync<UserSettings, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetWebPolicy"), userId);
            // Keeping this test identical to the blocking form's is what lets callers switch
            // between the two forms without seeing different failure behavior.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Same shape as GetWebPolicy, but it asks a different route. Both routes return the same
        /// settings type.
        /// </summary>
        public UserSettings GetFtpPolicy(int userId)
        {
            // For example, GetFtpPolicy(42) posts the bare value 42 to esWebServers/GetFtpPolicy.
            // The UserSettings that comes back has the same type as the web policy result, so only
            // the route tells the two apart.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<UserSettings, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetFtpPolicy"), userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async twin of GetFtpPolicy. GetFtpPolicyAsync(42) and GetFtpPolicy(42) send identical
        /// requests and differ only in whether the caller's thread waits.
        /// </summary>
        public async Task<UserSettings> GetFtpPolicyAsync(int userId)
        {
            var response = await SendPostRequestAsync<UserSettings, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetFtpPolicy"), userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The six paging and filter values go in one anonymous object. Its property names become
        /// the field names in the request body, so renaming a parameter also renames the wire field
        /// unless the property name is kept.
        /// </summary>
        public DataSet GetRawWebSitesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Each string argument is forwarded as given, including null, and no range check is
            // made on startRow or maximumRows. GetRawWebSitesPaged(5, "Name", "shop", "Name", 20,
            // 10) sends packageId 5, filterColumn and sortColumn "Name", filterValue "shop",
            // startRow 20 and maximumRows 10, and what those values select is left to the server.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<DataSet, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetRawWebSitesPaged"), new
                    {
                        packageId = packageId,
                        filterColumn = filterColumn,
                        filterValue = filterValue,
                        sortColumn = sortColumn,
                        startRow = startRow,
                        maximumRows = maximumRows
                    }));
            // On failure the throw comes first, so the caller never gets a DataSet from a failed
            // response.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async twin of GetRawWebSitesPaged. Its anonymous object must carry the same six field
        /// names.
        /// </summary>
        public async Task<DataSet> GetRawWebSitesPagedAsync(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // This field list is a separate literal from the one in the blocking form. Both must
            // spell packageId, filterColumn, filterValue, sortColumn, startRow and maximumRows the
            // same way.
            var response = await SendPostRequestAsync<DataSet, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetRawWebSitesPaged"), new
                {
                    packageId = packageId,
                    filterColumn = filterColumn,
                    filterValue = filterValue,
                    sortColumn = sortColumn,
                    startRow = startRow,
                    maximumRows = maximumRows
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The recursive flag is sent next to packageId as a named field. Unlike the single-id
        /// calls, this body is an object, not a bare value.
        /// </summary>
        public WebSite[] GetWebSites(int packageId, bool recursive)
        {
            // GetWebSites(7, true) sends packageId 7 and recursive true as two named fields. The
            // flag is not looked at on the client, so its effect rests entirely with the server
            // route.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebSite[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetWebSites"), new
                    {
                        packageId = packageId,
                        recursive = recursive
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same two-field body as GetWebSites. The array comes back exactly as the server sent it;
        /// the client neither sorts nor filters it.
        /// </summary>
        public async Task<WebSite[]> GetWebSitesAsync(int packageId, bool recursive)
        {
            var response = await SendPostRequestAsync<WebSite[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetWebSites"), new
                {
                    packageId = packageId,
                    recursive = recursive
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The package id is sent as a bare body value. The count comes back as the int result of
        /// the call.
        /// </summary>
        public int GetWebSitesCount(int packageId)
        {
            // The result type is int, a value type, so Data cannot be null here.
            // GetWebSitesCount(7) posts the bare value 7 and returns the count Data holds.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetWebSitesCount"), packageId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async form of GetWebSitesCount. Awaiting it yields the same int that the blocking form
        /// returns for the same package id.
        /// </summary>
        public async Task<int> GetWebSitesCountAsync(int packageId)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetWebSitesCount"), packageId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Sends only the site item id. Whatever the server returns as Data is passed through
        /// unchanged.
        /// </summary>
        public WebSite GetWebSite(int siteItemId)
        {
            // GetWebSite(15) posts 15 alone to esWebServers/GetWebSite. Nothing is cached on the
            // client, so two calls with the same id make two requests.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebSite, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetWebSite"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the bare site item id just as GetWebSite does, and returns Data only after the
        /// success check.
        /// </summary>
        public async Task<WebSite> GetWebSiteAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<WebSite, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetWebSite"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Looked up by package id. The BySite variant below posts a site item id to a different
        /// route, so the two ids must not be swapped.
        /// </summary>
        public KeyValue[] GetWebAppPoolSettings(int packageId)
        {
            // Settings come back as an array of KeyValue entries rather than a typed object, so
            // callers look entries up themselves. The client does not merge, sort or drop any of
            // them.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<KeyValue[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetWebAppPoolSettings"), packageId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async package-scoped lookup. The route string here must stay GetWebAppPoolSettings and
        /// must not become the BySite path.
        /// </summary>
        public async Task<KeyValue[]> GetWebAppPoolSettingsAsync(int packageId)
        {
            var response = await SendPostRequestAsync<KeyValue[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetWebAppPoolSettings"), packageId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Site-scoped counterpart of GetWebAppPoolSettings. Only the route and the meaning of the
        /// id differ.
        /// </summary>
        public KeyValue[] GetWebAppPoolSettingsBySite(int siteItemId)
        {
            // Only the route string tells this call apart from GetWebAppPoolSettings. Deriving one
            // method from the other means changing the path in both the blocking and the async
            // form.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<KeyValue[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetWebAppPoolSettingsBySite"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async site-scoped lookup. It differs from GetWebAppPoolSettingsAsync only in the BySite
        /// route.
        /// </summary>
        public async Task<KeyValue[]> GetWebAppPoolSettingsBySiteAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<KeyValue[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetWebAppPoolSettingsBySite"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The parameter is named siteId, not siteItemId, but it is still posted as a bare value.
        /// Its name never reaches the wire.
        /// </summary>
        public string GetPublicHostname(int siteId)
        {
            // The string result is passed on as the server returned it, with no trimming, so a
            // null or empty host name reaches the caller unchanged.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<string, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetPublicHostname"), siteId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<string> GetPublicHostnameAsync(int siteId)
        {
            var response = await SendPostRequestAsync<string, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetPublicHostname"), siteId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Reads the site's state as a ServerState by site item id, sent as a bare value.
        /// ChangeSiteState sends the same type back under the field state, so a value read here can
        /// be passed there directly.
        /// </summary>
        public ServerState GetSiteState(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ServerState, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSiteState"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async read of the site state. The returned ServerState has the type ChangeSiteStateAsync
        /// takes.
        /// </summary>
        public async Task<ServerState> GetSiteStateAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<ServerState, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSiteState"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Lists one site's virtual directories by its site item id, sent as a bare value. Each
        /// entry is a WebVirtualDirectory, the type UpdateVirtualDirectory nests under vdir.
        /// </summary>
        public WebVirtualDirectory[] GetVirtualDirectories(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebVirtualDirectory[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetVirtualDirectories"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WebVirtualDirectory[]> GetVirtualDirectoriesAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<WebVirtualDirectory[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetVirtualDirectories"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// A virtual directory is picked by the site item id and its name. Both go as named fields,
        /// so the field name vdirName is part of the contract.
        /// </summary>
        public WebVirtualDirectory GetVirtualDirectory(int siteItemId, string vdirName)
        {
            // GetVirtualDirectory(15, "images") sends siteItemId 15 and vdirName "images". The
            // name is not normalized, so any difference in case or slashes reaches the server
            // exactly as typed.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebVirtualDirectory, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetVirtualDirectory"), new
                    {
                        siteItemId = siteItemId,
                        vdirName = vdirName
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async form of GetVirtualDirectory. The vdirName field must match the blocking form's
        /// spelling.
        /// </summary>
        public async Task<WebVirtualDirectory> GetVirtualDirectoryAsync(int siteItemId, string vdirName)
        {
            var response = await SendPostRequestAsync<WebVirtualDirectory, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetVirtualDirectory"), new
                {
                    siteItemId = siteItemId,
                    vdirName = vdirName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Returns a site's pointers as DomainInfo entries, read by a site item id posted as a bare
        /// value. The array is returned unchanged.
        /// </summary>
        public DomainInfo[] GetWebSitePointers(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<DomainInfo[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetWebSitePointers"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<DomainInfo[]> GetWebSitePointersAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<DomainInfo[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetWebSitePointers"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// hostName and domainId are sent together with the site item id. The int result is
        /// whatever the server reports for the add.
        /// </summary>
        public int AddWebSitePointer(int siteItemId, string hostName, int domainId)
        {
            // AddWebSitePointer(15, "www", 3) sends siteItemId 15, hostName "www" and domainId 3
            // as three separate fields. The host name is not joined to any domain on the client.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/AddWebSitePointer"), new
                    {
                        siteItemId = siteItemId,
                        hostName = hostName,
                        domainId = domainId
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async add. The three field names siteItemId, hostName and domainId must match the
        /// blocking form one for one.
        /// </summary>
        public async Task<int> AddWebSitePointerAsync(int siteItemId, string hostName, int domainId)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/AddWebSitePointer"), new
                {
                    siteItemId = siteItemId,
                    hostName = hostName,
                    domainId = domainId
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Removes a pointer by site item id and domain id. Unlike the add call, no host name is
        /// sent.
        /// </summary>
        public int DeleteWebSitePointer(int siteItemId, int domainId)
        {
            // DeleteWebSitePointer(15, 3) sends only siteItemId 15 and domainId 3, two ints in a
            // named-field body, and returns the server's int unchanged.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/DeleteWebSitePointer"), new
                    {
                        siteItemId = siteItemId,
                        domainId = domainId
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> DeleteWebSitePointerAsync(int siteItemId, int domainId)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/DeleteWebSitePointer"), new
                {
                    siteItemId = siteItemId,
                    domainId = domainId
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The settings object is the whole body, so its own serialized properties form the
        /// request. The result is a ResultObject rather than a bare int.
        /// </summary>
        public ResultObject AddWebSite(WebSiteAddSettings settings)
        {
            // The settings object is not checked on the client before it is sent, so checking its
            // fields is left to the server. The ResultObject reply is returned without being
            // inspected.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/AddWebSite"), settings));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async form of AddWebSite. The settings object is posted as the whole body, exactly as in
        /// the blocking form.
        /// </summary>
        public async Task<ResultObject> AddWebSiteAsync(WebSiteAddSettings settings)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/AddWebSite"), settings);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Posts to a separate "Background" route with the same settings type as AddWebSite. No
        /// result data is read, so success only means the request was accepted without error.
        /// </summary>
        public void AddWebSiteBackground(WebSiteAddSettings settings)
        {
            // The non-generic SendPostRequestAsync is used because no result is expected. Only
            // IsSuccess is checked afterwards.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/AddWebSiteBackground"), settings));
            // With no Data read, the caller gets nothing to follow the background work with. The
            // only failure seen here is one the response reports at once.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async twin of AddWebSiteBackground. Like the blocking form, it returns nothing on
        /// success.
        /// </summary>
        public async Task AddWebSiteBackgroundAsync(WebSiteAddSettings settings)
        {
            // On failure the returned Task faults with the response's exception; on success it
            // completes with no value.
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/AddWebSiteBackground"), settings);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Four values go as named fields. aspNetVersion is a string, passed through as given.
        /// </summary>
        public int AddVirtualDirectory(int siteItemId, string vdirName, string vdirPath, string aspNetVersion)
        {
            // All three strings are forwarded unchanged, including null or empty values, because
            // the body is built straight from the parameters. For example, siteItemId 15 with
            // vdirName "app" sends those two values beside vdirPath and aspNetVersion.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/AddVirtualDirectory"), new
                    {
                        siteItemId = siteItemId,
                        vdirName = vdirName,
                        vdirPath = vdirPath,
                        aspNetVersion = aspNetVersion
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async add of a virtual directory, with the same four named fields as the blocking form.
        /// </summary>
        public async Task<int> AddVirtualDirectoryAsync(int siteItemId, string vdirName, string vdirPath, string aspNetVersion)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/AddVirtualDirectory"), new
                {
                    siteItemId = siteItemId,
                    vdirName = vdirName,
                    vdirPath = vdirPath,
                    aspNetVersion = aspNetVersion
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The whole WebSite object is the body. Every property it serializes is sent, not only the
        /// changed ones.
        /// </summary>
        public int UpdateWebSite(WebSite site)
        {
            // The int returned is taken straight from Data. This client gives it no meaning and
            // compares it with nothing.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/UpdateWebSite"), site));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async update. The whole WebSite is the body, as in the blocking form.
        /// </summary>
        public async Task<int> UpdateWebSiteAsync(WebSite site)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/UpdateWebSite"), site);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The site item id is the whole body, and the string result is returned unchanged; the
        /// client does not parse it.
        /// </summary>
        public string RestoreSiteContentFolder(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<string, object>(
                    EnviromentHelper.GetUri(@"esWebServers/RestoreSiteContentFolder"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<string> RestoreSiteContentFolderAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<string, object>(
                EnviromentHelper.GetUri(@"esWebServers/RestoreSiteContentFolder"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// RepairWebSite(15) posts 15 and returns the server's int. A WebSite fetched earlier is
        /// not refreshed by this call, so callers re-read it with GetWebSite if they need the
        /// current values.
        /// </summary>
        public int RepairWebSite(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/RepairWebSite"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async repair with the same bare-value body.
        /// </summary>
        public async Task<int> RepairWebSiteAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/RepairWebSite"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The virtual directory is nested under the field name vdir, next to siteItemId. It is not
        /// sent as the top-level body the way UpdateWebSite sends its site.
        /// </summary>
        public int UpdateVirtualDirectory(int siteItemId, WebVirtualDirectory vdir)
        {
            // UpdateVirtualDirectory(15, vdir) builds a body with siteItemId 15 and the whole vdir
            // object. The name on the left of "vdir = vdir" is the wire name, so renaming the
            // parameter only needs the right-hand side changed.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/UpdateVirtualDirectory"), new
                    {
                        siteItemId = siteItemId,
                        vdir = vdir
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async update. vdir is nested under the vdir field beside siteItemId, as in the blocking
        /// form.
        /// </summary>
        public async Task<int> UpdateVirtualDirectoryAsync(int siteItemId, WebVirtualDirectory vdir)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/UpdateVirtualDirectory"), new
                {
                    siteItemId = siteItemId,
                    vdir = vdir
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// DeleteWebSite posts only the site item id and does not first fetch or check the site.
        /// Whatever the server makes of an unknown id comes back through the response.
        /// </summary>
        public int DeleteWebSite(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/DeleteWebSite"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async delete with the same bare-value body and int reply.
        /// </summary>
        public async Task<int> DeleteWebSiteAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/DeleteWebSite"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Moving to a dedicated IP needs the address id. The shared-IP call below sends only the
        /// site item id.
        /// </summary>
        public int SwitchWebSiteToDedicatedIP(int siteItemId, int ipAddressId)
        {
            // SwitchWebSiteToDedicatedIP(15, 4) sends siteItemId 15 and ipAddressId 4. The address
            // id is not checked against any list on the client.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/SwitchWebSiteToDedicatedIP"), new
                    {
                        siteItemId = siteItemId,
                        ipAddressId = ipAddressId
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async switch. The two field names must match the blocking form.
        /// </summary>
        public async Task<int> SwitchWebSiteToDedicatedIPAsync(int siteItemId, int ipAddressId)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/SwitchWebSiteToDedicatedIP"), new
                {
                    siteItemId = siteItemId,
                    ipAddressId = ipAddressId
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The int reply is returned as is. The async counterpart below sends the identical
        /// bare-value body.
        /// </summary>
        public int SwitchWebSiteToSharedIP(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/SwitchWebSiteToSharedIP"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> SwitchWebSiteToSharedIPAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/SwitchWebSiteToSharedIP"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Uses the same siteItemId and vdirName field names as GetVirtualDirectory, so at the wire
        /// level both routes receive the pair in the same shape.
        /// </summary>
        public int DeleteVirtualDirectory(int siteItemId, string vdirName)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/DeleteVirtualDirectory"), new
                    {
                        siteItemId = siteItemId,
                        vdirName = vdirName
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async delete with the same siteItemId and vdirName pair as the blocking form.
        /// </summary>
        public async Task<int> DeleteVirtualDirectoryAsync(int siteItemId, string vdirName)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/DeleteVirtualDirectory"), new
                {
                    siteItemId = siteItemId,
                    vdirName = vdirName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The state enum is sent as a named field. How it is serialized is left to
        /// SendPostRequestAsync.
        /// </summary>
        public int ChangeSiteState(int siteItemId, ServerState state)
        {
            // The int reply is returned as is. The client does not re-read the state afterwards,
            // so a caller that needs the new value calls GetSiteState.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/ChangeSiteState"), new
                    {
                        siteItemId = siteItemId,
                        state = state
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async change. The field name state must match the blocking form.
        /// </summary>
        public async Task<int> ChangeSiteStateAsync(int siteItemId, ServerState state)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/ChangeSiteState"), new
                {
                    siteItemId = siteItemId,
                    state = state
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Same body shape as ChangeSiteState, but with an AppPoolState value and a different
        /// route.
        /// </summary>
        public int ChangeAppPoolState(int siteItemId, AppPoolState state)
        {
            // The int reply is returned as is, and the pool state is not re-read here.
            // GetAppPoolState reads it with a bare site item id.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/ChangeAppPoolState"), new
                    {
                        siteItemId = siteItemId,
                        state = state
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> ChangeAppPoolStateAsync(int siteItemId, AppPoolState state)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/ChangeAppPoolState"), new
                {
                    siteItemId = siteItemId,
                    state = state
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Reads the pool state for a site item id posted as a bare value, and returns it in the
        /// type that ChangeAppPoolState takes under its state field.
        /// </summary>
        public AppPoolState GetAppPoolState(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<AppPoolState, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetAppPoolState"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<AppPoolState> GetAppPoolStateAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<AppPoolState, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetAppPoolState"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The operation takes no input, but an empty anonymous object is still posted as the body.
        /// The helper is always given something to serialize.
        /// </summary>
        public void ResetAppPoolCpuLimits()
        {
            // new { } has no properties, so the body carries no values at all and every call sends
            // identical content.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/ResetAppPoolCpuLimits"), new { }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async twin of ResetAppPoolCpuLimits. It also posts an empty object.
        /// </summary>
        public async Task ResetAppPoolCpuLimitsAsync()
        {
            // The empty object is written out again here; the blocking form's literal is not
            // shared.
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/ResetAppPoolCpuLimits"), new { });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// IsSiteInfected(15) posts 15 and returns the bool from Data. Because bool is a value
        /// type, a successful call yields true or false and never null.
        /// </summary>
        public bool IsSiteInfected(int siteId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri(@"esWebServers/IsSiteInfected"), siteId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async form with the same bare-value body and bool result.
        /// </summary>
        public async Task<bool> IsSiteInfectedAsync(int siteId)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri(@"esWebServers/IsSiteInfected"), siteId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The install settings are nested under the field name settings, beside siteId. No result
        /// is read back.
        /// </summary>
        public void InstallWordpress(int siteId, WordpressInstallSettings settings)
        {
            // InstallWordpress(15, settings) posts siteId 15 with the settings object nested under
            // settings. The method returns nothing, so this call gives no outcome beyond success
            // or failure.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/InstallWordpress"), new
                    {
                        siteId = siteId,
                        settings = settings
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Like the blocking form, this reads no Data, so the Task completes with no value once the
        /// response has been checked.
        /// </summary>
        public async Task InstallWordpressAsync(int siteId, WordpressInstallSettings settings)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/InstallWordpress"), new
                {
                    siteId = siteId,
                    settings = settings
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Like ResetAppPoolCpuLimits, this posts an empty object because the call has no
        /// parameters.
        /// </summary>
        public PhpVersion[] GetAllPhpVersions()
        {
            // The body has no fields, and the whole PHP version list comes back. The client does
            // not filter the array by site or server.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<PhpVersion[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetAllPhpVersions"), new { }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<PhpVersion[]> GetAllPhpVersionsAsync()
        {
            var response = await SendPostRequestAsync<PhpVersion[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetAllPhpVersions"), new { });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// By site id, this returns an array of PHP versions. GetAllPhpExe below takes a server id
        /// instead.
        /// </summary>
        public PhpVersion[] GetPhpExe(int siteId)
        {
            // GetPhpExe(15) posts the bare site id 15. The result has the same PhpVersion[] type
            // as GetAllPhpVersions, although that call takes no id.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<PhpVersion[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetPhpExe"), siteId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<PhpVersion[]> GetPhpExeAsync(int siteId)
        {
            var response = await SendPostRequestAsync<PhpVersion[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetPhpExe"), siteId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The id here is a server id, not a site id, though the body shape is the same bare int.
        /// </summary>
        public PhpVersion[] GetAllPhpExe(int serverId)
        {
            // Both kinds of id are bare ints, so passing a site id here by mistake still sends a
            // well-formed request. Nothing on the client can catch the swap.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<PhpVersion[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetAllPhpExe"), serverId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<PhpVersion[]> GetAllPhpExeAsync(int serverId)
        {
            var response = await SendPostRequestAsync<PhpVersion[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetAllPhpExe"), serverId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public string[] GetWordpressInstallFolders(int siteId)
        {
            // Returns the folder names as a string array, passed on unchanged; the client does not
            // sort them or remove duplicates.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<string[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetWordpressInstallFolders"), siteId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<string[]> GetWordpressInstallFoldersAsync(int siteId)
        {
            var response = await SendPostRequestAsync<string[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetWordpressInstallFolders"), siteId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The handler path is sent as a string field. A null or empty path is forwarded unchanged.
        /// </summary>
        public void SetActivePhpHandler(int siteItemId, string phpPath)
        {
            // The call returns nothing, so the handler now in use is not echoed back. The async
            // form below sends the same two fields.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/SetActivePhpHandler"), new
                    {
                        siteItemId = siteItemId,
                        phpPath = phpPath
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Completes with no value after the success check. The phpPath field is forwarded
        /// unchanged.
        /// </summary>
        public async Task SetActivePhpHandlerAsync(int siteItemId, string phpPath)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/SetActivePhpHandler"), new
                {
                    siteItemId = siteItemId,
                    phpPath = phpPath
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Reads WordPress details for a site id posted as a bare value. The WordpressInfo is not
        /// cached, so each call asks the server again.
        /// </summary>
        public WordpressInfo GetWordpressInfo(int siteId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WordpressInfo, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetWordpressInfo"), siteId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WordpressInfo> GetWordpressInfoAsync(int siteId)
        {
            var response = await SendPostRequestAsync<WordpressInfo, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetWordpressInfo"), siteId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Returns one result entry per item the server reports. The plugin name is forwarded
        /// exactly as given.
        /// </summary>
        public WordpressUpdatePluginResult[] UpdateWordpressPlugin(int siteId, string pluginName)
        {
            // UpdateWordpressPlugin(15, name) sends siteId 15 and pluginName. The result array is
            // passed on with no length check, so an empty array and a one-entry array both return
            // normally.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WordpressUpdatePluginResult[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/UpdateWordpressPlugin"), new
                    {
                        siteId = siteId,
                        pluginName = pluginName
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async update with the same siteId and pluginName fields.
        /// </summary>
        public async Task<WordpressUpdatePluginResult[]> UpdateWordpressPluginAsync(int siteId, string pluginName)
        {
            var response = await SendPostRequestAsync<WordpressUpdatePluginResult[], object>(
                EnviromentHelper.GetUri(@"esWebServers/UpdateWordpressPlugin"), new
                {
                    siteId = siteId,
                    pluginName = pluginName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The parameter is named websiteId and is posted as a bare value, like the other single-id
        /// calls.
        /// </summary>
        public WebIpSecurityAddress[] GetIpSecurityForWordPress(int websiteId)
        {
            // The entries come back as WebIpSecurityAddress, the same type that Add and
            // RemoveIpSecurityForWordPress take, so an entry read here has the type those calls
            // expect.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebIpSecurityAddress[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetIpSecurityForWordPress"), websiteId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WebIpSecurityAddress[]> GetIpSecurityForWordPressAsync(int websiteId)
        {
            var response = await SendPostRequestAsync<WebIpSecurityAddress[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetIpSecurityForWordPress"), websiteId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The address entry is nested under ipSecurityAddress. The Remove call below uses the same
        /// field name, so one entry object can be used for both add and remove.
        /// </summary>
        public void AddIpSecurityForWordPress(int websiteId, WebIpSecurityAddress ipSecurityAddress)
        {
            // AddIpSecurityForWordPress(15, entry) sends websiteId 15 with the entry under
            // ipSecurityAddress. Entries are not checked for duplicates on the client, so adding
            // the same entry twice sends two requests.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/AddIpSecurityForWordPress"), new
                    {
                        websiteId = websiteId,
                        ipSecurityAddress = ipSecurityAddress
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async add. The entry is nested under ipSecurityAddress as in the blocking form.
        /// </summary>
        public async Task AddIpSecurityForWordPressAsync(int websiteId, WebIpSecurityAddress ipSecurityAddress)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/AddIpSecurityForWordPress"), new
                {
                    websiteId = websiteId,
                    ipSecurityAddress = ipSecurityAddress
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        public void RemoveIpSecurityForWordPress(int websiteId, WebIpSecurityAddress ipSecurityAddress)
        {
            // Remove uses the Add route's body shape exactly, with only the path changed. The
            // serialized fields of ipSecurityAddress are all the server gets to match the entry.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/RemoveIpSecurityForWordPress"), new
                    {
                        websiteId = websiteId,
                        ipSecurityAddress = ipSecurityAddress
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async remove with the same two-field body as AddIpSecurityForWordPressAsync.
        /// </summary>
        public async Task RemoveIpSecurityForWordPressAsync(int websiteId, WebIpSecurityAddress ipSecurityAddress)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/RemoveIpSecurityForWordPress"), new
                {
                    websiteId = websiteId,
                    ipSecurityAddress = ipSecurityAddress
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Both the package id and the name are sent, so the check is made against that package.
        /// </summary>
        public bool WebsiteExists(int packageId, string websiteName)
        {
            // WebsiteExists(7, "shop") sends packageId 7 and websiteName "shop". The name is not
            // trimmed or lowercased, and the bool comes straight from Data.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri(@"esWebServers/WebsiteExists"), new
                    {
                        packageId = packageId,
                        websiteName = websiteName
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async check with the same two fields.
        /// </summary>
        public async Task<bool> WebsiteExistsAsync(int packageId, string websiteName)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri(@"esWebServers/WebsiteExists"), new
                {
                    packageId = packageId,
                    websiteName = websiteName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Returns the SSL domains for a package id sent as a bare value. The strings are passed on
        /// unchanged, one per array entry.
        /// </summary>
        public string[] GetSharedSSLDomains(int packageId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<string[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSharedSSLDomains"), packageId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<string[]> GetSharedSSLDomainsAsync(int packageId)
        {
            var response = await SendPostRequestAsync<string[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSharedSSLDomains"), packageId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Same six-field paging body as GetRawWebSitesPaged, posted to the SSL-folder route. The
        /// field names must match it exactly.
        /// </summary>
        public DataSet GetRawSSLFoldersPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Apart from its route and result, this method repeats GetRawWebSitesPaged, so a
            // change to the paging fields takes four edits: both forms of both methods.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<DataSet, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetRawSSLFoldersPaged"), new
                    {
                        packageId = packageId,
                        filterColumn = filterColumn,
                        filterValue = filterValue,
                        sortColumn = sortColumn,
                        startRow = startRow,
                        maximumRows = maximumRows
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async form of the SSL-folder paging call. Its six field names must match both
        /// GetRawSSLFoldersPaged and GetRawWebSitesPaged.
        /// </summary>
        public async Task<DataSet> GetRawSSLFoldersPagedAsync(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = await SendPostRequestAsync<DataSet, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetRawSSLFoldersPaged"), new
                {
                    packageId = packageId,
                    filterColumn = filterColumn,
                    filterValue = filterValue,
                    sortColumn = sortColumn,
                    startRow = startRow,
                    maximumRows = maximumRows
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Same packageId plus recursive body as GetWebSites, returning SharedSSLFolder entries.
        /// GetSharedSSLFolders(7, false) sends recursive false as a field rather than leaving it
        /// out.
        /// </summary>
        public SharedSSLFolder[] GetSharedSSLFolders(int packageId, bool recursive)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<SharedSSLFolder[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSharedSSLFolders"), new
                    {
                        packageId = packageId,
                        recursive = recursive
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<SharedSSLFolder[]> GetSharedSSLFoldersAsync(int packageId, bool recursive)
        {
            var response = await SendPostRequestAsync<SharedSSLFolder[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSharedSSLFolders"), new
                {
                    packageId = packageId,
                    recursive = recursive
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Reads one folder by itemId, sent as a bare value. The object returned has the type that
        /// UpdateSharedSSLFolder posts back as its whole body.
        /// </summary>
        public SharedSSLFolder GetSharedSSLFolder(int itemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<SharedSSLFolder, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSharedSSLFolder"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<SharedSSLFolder> GetSharedSSLFolderAsync(int itemId)
        {
            var response = await SendPostRequestAsync<SharedSSLFolder, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSharedSSLFolder"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Five named fields. siteId here sits beside a package id and an SSL domain, and all five
        /// property names are part of the contract.
        /// </summary>
        public int AddSharedSSLFolder(int packageId, string sslDomain, int siteId, string vdirName, string vdirPath)
        {
            // AddSharedSSLFolder(7, domain, 15, "shop", path) sends packageId 7 and siteId 15
            // beside the three strings. Both ids are plain ints, so swapping them in a call still
            // compiles and is sent as given.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/AddSharedSSLFolder"), new
                    {
                        packageId = packageId,
                        sslDomain = sslDomain,
                        siteId = siteId,
                        vdirName = vdirName,
                        vdirPath = vdirPath
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async add with the same five field names as the blocking form.
        /// </summary>
        public async Task<int> AddSharedSSLFolderAsync(int packageId, string sslDomain, int siteId, string vdirName, string vdirPath)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/AddSharedSSLFolder"), new
                {
                    packageId = packageId,
                    sslDomain = sslDomain,
                    siteId = siteId,
                    vdirName = vdirName,
                    vdirPath = vdirPath
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The folder object is the whole body here, unlike UpdateVirtualDirectory, which wraps its
        /// directory with a site item id.
        /// </summary>
        public int UpdateSharedSSLFolder(SharedSSLFolder vdir)
        {
            // No separate item id is sent, so the serialized folder is all the server has to tell
            // which folder to update.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/UpdateSharedSSLFolder"), vdir));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async update, posting the whole folder object as the body.
        /// </summary>
        public async Task<int> UpdateSharedSSLFolderAsync(SharedSSLFolder vdir)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/UpdateSharedSSLFolder"), vdir);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// DeleteSharedSSLFolder(9) posts the bare value 9, the same kind of id GetSharedSSLFolder
        /// takes. The int reply is returned unchanged.
        /// </summary>
        public int DeleteSharedSSLFolder(int itemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/DeleteSharedSSLFolder"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> DeleteSharedSSLFolderAsync(int itemId)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/DeleteSharedSSLFolder"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Install and Uninstall post identical bare-value bodies and differ only in route, so the
        /// id alone does not say which action is meant.
        /// </summary>
        public int InstallSecuredFolders(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/InstallSecuredFolders"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> InstallSecuredFoldersAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/InstallSecuredFolders"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Mirror of InstallSecuredFolders, with the same bare site item id body and an int reply.
        /// </summary>
        public int UninstallSecuredFolders(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/UninstallSecuredFolders"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> UninstallSecuredFoldersAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/UninstallSecuredFolders"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Lists the secured folders as WebFolder entries. GetSecuredFolder and DeleteSecuredFolder
        /// pick a folder by a separate folderPath string, not by an entry from this array.
        /// </summary>
        public WebFolder[] GetSecuredFolders(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebFolder[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSecuredFolders"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WebFolder[]> GetSecuredFoldersAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<WebFolder[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSecuredFolders"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// GetSecuredFolder(15, "/private") sends siteItemId 15 and folderPath "/private". The path
        /// string is forwarded without normalization.
        /// </summary>
        public WebFolder GetSecuredFolder(int siteItemId, string folderPath)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebFolder, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSecuredFolder"), new
                    {
                        siteItemId = siteItemId,
                        folderPath = folderPath
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WebFolder> GetSecuredFolderAsync(int siteItemId, string folderPath)
        {
            var response = await SendPostRequestAsync<WebFolder, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSecuredFolder"), new
                {
                    siteItemId = siteItemId,
                    folderPath = folderPath
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The folder is nested under the field name folder, beside siteItemId.
        /// </summary>
        public int UpdateSecuredFolder(int siteItemId, WebFolder folder)
        {
            // UpdateSecuredFolder(15, folder) nests the whole WebFolder under folder. There is no
            // folderPath field in this body, unlike the get and delete calls.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/UpdateSecuredFolder"), new
                    {
                        siteItemId = siteItemId,
                        folder = folder
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> UpdateSecuredFolderAsync(int siteItemId, WebFolder folder)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/UpdateSecuredFolder"), new
                {
                    siteItemId = siteItemId,
                    folder = folder
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The folder is named by its path string, not by a WebFolder object, using the same field
        /// pair as GetSecuredFolder.
        /// </summary>
        public int DeleteSecuredFolder(int siteItemId, string folderPath)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/DeleteSecuredFolder"), new
                    {
                        siteItemId = siteItemId,
                        folderPath = folderPath
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> DeleteSecuredFolderAsync(int siteItemId, string folderPath)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/DeleteSecuredFolder"), new
                {
                    siteItemId = siteItemId,
                    folderPath = folderPath
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Secured users are read by the bare site item id, and the WebUser array is returned
        /// unchanged.
        /// </summary>
        public WebUser[] GetSecuredUsers(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebUser[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSecuredUsers"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WebUser[]> GetSecuredUsersAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<WebUser[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSecuredUsers"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// GetSecuredUser(15, "editor") sends siteItemId 15 and userName "editor".
        /// DeleteSecuredUser uses the same pair shape.
        /// </summary>
        public WebUser GetSecuredUser(int siteItemId, string userName)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebUser, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSecuredUser"), new
                    {
                        siteItemId = siteItemId,
                        userName = userName
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WebUser> GetSecuredUserAsync(int siteItemId, string userName)
        {
            var response = await SendPostRequestAsync<WebUser, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSecuredUser"), new
                {
                    siteItemId = siteItemId,
                    userName = userName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The user is nested under the field name user, beside siteItemId. The user's serialized
        /// properties travel inside it.
        /// </summary>
        public int UpdateSecuredUser(int siteItemId, WebUser user)
        {
            // UpdateSecuredUser(15, user) sends siteItemId 15 and user. This method does not write
            // to the user object, and the int reply is returned unchanged.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/UpdateSecuredUser"), new
                    {
                        siteItemId = siteItemId,
                        user = user
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> UpdateSecuredUserAsync(int siteItemId, WebUser user)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/UpdateSecuredUser"), new
                {
                    siteItemId = siteItemId,
                    user = user
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The user is named by the userName string, not by a WebUser object; this is the same
        /// field pair as GetSecuredUser.
        /// </summary>
        public int DeleteSecuredUser(int siteItemId, string userName)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/DeleteSecuredUser"), new
                    {
                        siteItemId = siteItemId,
                        userName = userName
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> DeleteSecuredUserAsync(int siteItemId, string userName)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/DeleteSecuredUser"), new
                {
                    siteItemId = siteItemId,
                    userName = userName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Groups are listed by the bare site item id and returned as WebGroup entries, unchanged.
        /// </summary>
        public WebGroup[] GetSecuredGroups(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebGroup[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSecuredGroups"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WebGroup[]> GetSecuredGroupsAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<WebGroup[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSecuredGroups"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// GetSecuredGroup(15, "staff") sends siteItemId 15 and groupName "staff". The group calls
        /// mirror the user calls field for field, with groupName in place of userName.
        /// </summary>
        public WebGroup GetSecuredGroup(int siteItemId, string groupName)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebGroup, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSecuredGroup"), new
                    {
                        siteItemId = siteItemId,
                        groupName = groupName
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WebGroup> GetSecuredGroupAsync(int siteItemId, string groupName)
        {
            var response = await SendPostRequestAsync<WebGroup, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSecuredGroup"), new
                {
                    siteItemId = siteItemId,
                    groupName = groupName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The group is nested under the field name group. The same site-item-plus-object shape is
        /// used for users and folders.
        /// </summary>
        public int UpdateSecuredGroup(int siteItemId, WebGroup group)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/UpdateSecuredGroup"), new
                    {
                        siteItemId = siteItemId,
                        group = group
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> UpdateSecuredGroupAsync(int siteItemId, WebGroup group)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/UpdateSecuredGroup"), new
                {
                    siteItemId = siteItemId,
                    group = group
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Deletion uses the same siteItemId and groupName pair as GetSecuredGroup, and the int
        /// reply comes straight from Data.
        /// </summary>
        public int DeleteSecuredGroup(int siteItemId, string groupName)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/DeleteSecuredGroup"), new
                    {
                        siteItemId = siteItemId,
                        groupName = groupName
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> DeleteSecuredGroupAsync(int siteItemId, string groupName)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/DeleteSecuredGroup"), new
                {
                    siteItemId = siteItemId,
                    groupName = groupName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The account name and password travel as plain named fields in the request body,
        /// alongside siteItemId.
        /// </summary>
        public ResultObject GrantWebDeployPublishingAccess(int siteItemId, string accountName, string accountPassword)
        {
            // GrantWebDeployPublishingAccess(15, name, pw) sends three fields. The client does not
            // check the name or the password, and the ResultObject is returned without inspection,
            // so any status it holds has to be read by the caller.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GrantWebDeployPublishingAccess"), new
                    {
                        siteItemId = siteItemId,
                        accountName = accountName,
                        accountPassword = accountPassword
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async grant with the same three fields. The ResultObject is returned without inspection.
        /// </summary>
        public async Task<ResultObject> GrantWebDeployPublishingAccessAsync(int siteItemId, string accountName, string accountPassword)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/GrantWebDeployPublishingAccess"), new
                {
                    siteItemId = siteItemId,
                    accountName = accountName,
                    accountPassword = accountPassword
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// serviceItemIds is sent as an int array field. An empty or null array is forwarded as
        /// given.
        /// </summary>
        public ResultObject SaveWebDeployPublishingProfile(int siteItemId, int[] serviceItemIds)
        {
            // SaveWebDeployPublishingProfile(15, new[] { 3, 4 }) sends siteItemId 15 and
            // serviceItemIds [3, 4]. The array is not sorted and duplicates are not removed, so {
            // 4, 3, 3 } goes out as given.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/SaveWebDeployPublishingProfile"), new
                    {
                        siteItemId = siteItemId,
                        serviceItemIds = serviceItemIds
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> SaveWebDeployPublishingProfileAsync(int siteItemId, int[] serviceItemIds)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/SaveWebDeployPublishingProfile"), new
                {
                    siteItemId = siteItemId,
                    serviceItemIds = serviceItemIds
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Revoking posts only the site item id as a bare value, and no result is read.
        /// </summary>
        public void RevokeWebDeployPublishingAccess(int siteItemId)
        {
            // RevokeWebDeployPublishingAccess(15) posts the bare value 15 through the non-generic
            // send. Only IsSuccess is checked, so nothing about the revoked account comes back.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/RevokeWebDeployPublishingAccess"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async revoke. The Task faults with the response's exception on failure and completes
        /// with no value on success.
        /// </summary>
        public async Task RevokeWebDeployPublishingAccessAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/RevokeWebDeployPublishingAccess"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// The profile comes back wrapped in a BytesResult, not a raw byte array, unlike
        /// ExportCertificate.
        /// </summary>
        public BytesResult GetWebDeployPublishingProfile(int siteItemId)
        {
            // The BytesResult is returned unopened; getting the profile bytes out of it is left to
            // the caller.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<BytesResult, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetWebDeployPublishingProfile"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<BytesResult> GetWebDeployPublishingProfileAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<BytesResult, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetWebDeployPublishingProfile"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The field is named newAccountPassword here. The management-access call below uses
        /// accountPassword, so the two names must not be unified.
        /// </summary>
        public ResultObject ChangeWebDeployPublishingPassword(int siteItemId, string newAccountPassword)
        {
            // ChangeWebDeployPublishingPassword(15, pw) sends siteItemId 15 and
            // newAccountPassword. No old password is sent, and the ResultObject reply is returned
            // without inspection.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/ChangeWebDeployPublishingPassword"), new
                    {
                        siteItemId = siteItemId,
                        newAccountPassword = newAccountPassword
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> ChangeWebDeployPublishingPasswordAsync(int siteItemId, string newAccountPassword)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/ChangeWebDeployPublishingPassword"), new
                {
                    siteItemId = siteItemId,
                    newAccountPassword = newAccountPassword
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Same three-field shape as GrantWebDeployPublishingAccess, with accountName and
        /// accountPassword, posted to the management-access route instead.
        /// </summary>
        public ResultObject GrantWebManagementAccess(int siteItemId, string accountName, string accountPassword)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GrantWebManagementAccess"), new
                    {
                        siteItemId = siteItemId,
                        accountName = accountName,
                        accountPassword = accountPassword
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> GrantWebManagementAccessAsync(int siteItemId, string accountName, string accountPassword)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/GrantWebManagementAccess"), new
                {
                    siteItemId = siteItemId,
                    accountName = accountName,
                    accountPassword = accountPassword
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Like the publishing revoke, this posts the bare site item id and reads only IsSuccess.
        /// </summary>
        public void RevokeWebManagementAccess(int siteItemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/RevokeWebManagementAccess"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task RevokeWebManagementAccessAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/RevokeWebManagementAccess"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// The password goes under accountPassword. This differs from
        /// ChangeWebDeployPublishingPassword, which uses newAccountPassword.
        /// </summary>
        public ResultObject ChangeWebManagementAccessPassword(int siteItemId, string accountPassword)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/ChangeWebManagementAccessPassword"), new
                    {
                        siteItemId = siteItemId,
                        accountPassword = accountPassword
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> ChangeWebManagementAccessPasswordAsync(int siteItemId, string accountPassword)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/ChangeWebManagementAccessPassword"), new
                {
                    siteItemId = siteItemId,
                    accountPassword = accountPassword
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The certificate is sent first and the site item id second. Order in the anonymous object
        /// has no effect on binding by name.
        /// </summary>
        public SSLCertificate CertificateRequest(SSLCertificate sslCertificate, int siteItemId)
        {
            // This method does not write back into the sslCertificate argument, so callers use the
            // returned SSLCertificate from Data.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<SSLCertificate, object>(
                    EnviromentHelper.GetUri(@"esWebServers/CertificateRequest"), new
                    {
                        sslCertificate = sslCertificate,
                        siteItemId = siteItemId
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async request. The returned SSLCertificate comes from Data, not from the argument.
        /// </summary>
        public async Task<SSLCertificate> CertificateRequestAsync(SSLCertificate sslCertificate, int siteItemId)
        {
            var response = await SendPostRequestAsync<SSLCertificate, object>(
                EnviromentHelper.GetUri(@"esWebServers/CertificateRequest"), new
                {
                    sslCertificate = sslCertificate,
                    siteItemId = siteItemId
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public ResultObject InstallCertificate(SSLCertificate sslCertificate, int siteItemId)
        {
            // Uses the same two-field body as CertificateRequest, with a ResultObject reply in
            // place of a certificate.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/InstallCertificate"), new
                    {
                        sslCertificate = sslCertificate,
                        siteItemId = siteItemId
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> InstallCertificateAsync(SSLCertificate sslCertificate, int siteItemId)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/InstallCertificate"), new
                {
                    sslCertificate = sslCertificate,
                    siteItemId = siteItemId
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The raw certificate bytes go in the body under certificate, with the password as a
        /// separate string field.
        /// </summary>
        public ResultObject InstallPfx(byte[] certificate, int siteItemId, string password)
        {
            // InstallPfx(data, 15, pw) puts the byte array under certificate. How bytes are
            // encoded in the body is left to SendPostRequestAsync, and this method neither copies
            // nor clears the array.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/InstallPfx"), new
                    {
                        certificate = certificate,
                        siteItemId = siteItemId,
                        password = password
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async PFX install. The byte array goes under certificate exactly as in the blocking
        /// form.
        /// </summary>
        public async Task<ResultObject> InstallPfxAsync(byte[] certificate, int siteItemId, string password)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/InstallPfx"), new
                {
                    certificate = certificate,
                    siteItemId = siteItemId,
                    password = password
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public SSLCertificate[] GetPendingCertificates(int siteItemId)
        {
            // Lists pending certificates for a site item id posted as a bare value. They have the
            // same SSLCertificate type that the install and delete calls take.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<SSLCertificate[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetPendingCertificates"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<SSLCertificate[]> GetPendingCertificatesAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<SSLCertificate[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetPendingCertificates"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The parameter name Id is capitalized, but it is posted as a bare value, so its name does
        /// not reach the wire.
        /// </summary>
        public SSLCertificate GetSSLCertificateByID(int Id)
        {
            // The int is forwarded without a range check, so 0 or a negative id is posted as
            // given.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<SSLCertificate, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSSLCertificateByID"), Id));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<SSLCertificate> GetSSLCertificateByIDAsync(int Id)
        {
            var response = await SendPostRequestAsync<SSLCertificate, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSSLCertificateByID"), Id);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// GetSiteCert(15) posts 15 as a bare value. The parameter is spelled siteID, but since no
        /// field name is sent, only the route matters.
        /// </summary>
        public SSLCertificate GetSiteCert(int siteID)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<SSLCertificate, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSiteCert"), siteID));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<SSLCertificate> GetSiteCertAsync(int siteID)
        {
            var response = await SendPostRequestAsync<SSLCertificate, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSiteCert"), siteID);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The int status is taken straight from Data. The client does not map it to named states.
        /// </summary>
        public int GetSSLStatusForWebsite(int siteID)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetSSLStatusForWebsite"), siteID));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> GetSSLStatusForWebsiteAsync(int siteID)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetSSLStatusForWebsite"), siteID);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// renewal is sent as a named boolean field next to siteID. Note the capital ID in that
        /// field name.
        /// </summary>
        public int CheckSSLForWebsite(int siteID, bool renewal)
        {
            // CheckSSLForWebsite(15, true) sends siteID 15 and renewal true. The field keeps the
            // capital ID because the anonymous property is named exactly like the parameter.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri(@"esWebServers/CheckSSLForWebsite"), new
                    {
                        siteID = siteID,
                        renewal = renewal
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> CheckSSLForWebsiteAsync(int siteID, bool renewal)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri(@"esWebServers/CheckSSLForWebsite"), new
                {
                    siteID = siteID,
                    renewal = renewal
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The domain string comes before siteID in the body. Both are named fields.
        /// </summary>
        public ResultObject CheckSSLForDomain(string domain, int siteID)
        {
            // CheckSSLForDomain(domain, 15) sends domain and siteID, with the domain string
            // forwarded as typed. The ResultObject reply is not inspected.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/CheckSSLForDomain"), new
                    {
                        domain = domain,
                        siteID = siteID
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> CheckSSLForDomainAsync(string domain, int siteID)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/CheckSSLForDomain"), new
                {
                    domain = domain,
                    siteID = siteID
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The certificate is picked by its serial number string and exported under the given
        /// password. The result is raw bytes, not a result wrapper.
        /// </summary>
        public byte[] ExportCertificate(int siteId, string serialNumber, string password)
        {
            // ExportCertificate(15, serial, pw) sends siteId 15, serialNumber and password. The
            // caller gets the byte array that Data holds.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<byte[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/ExportCertificate"), new
                    {
                        siteId = siteId,
                        serialNumber = serialNumber,
                        password = password
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<byte[]> ExportCertificateAsync(int siteId, string serialNumber, string password)
        {
            var response = await SendPostRequestAsync<byte[], object>(
                EnviromentHelper.GetUri(@"esWebServers/ExportCertificate"), new
                {
                    siteId = siteId,
                    serialNumber = serialNumber,
                    password = password
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public SSLCertificate[] GetCertificatesForSite(int siteId)
        {
            // Certificates for a site are read by a bare siteId. GetPendingCertificates takes a
            // site item id instead, and both post a bare int.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<SSLCertificate[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetCertificatesForSite"), siteId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<SSLCertificate[]> GetCertificatesForSiteAsync(int siteId)
        {
            var response = await SendPostRequestAsync<SSLCertificate[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetCertificatesForSite"), siteId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public ResultObject DeleteCertificate(int siteId, SSLCertificate sslCertificate)
        {
            // DeleteCertificate(15, cert) sends siteId 15 and the whole certificate under
            // sslCertificate, so the body carries the full certificate and not only an id.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/DeleteCertificate"), new
                    {
                        siteId = siteId,
                        sslCertificate = sslCertificate
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> DeleteCertificateAsync(int siteId, SSLCertificate sslCertificate)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/DeleteCertificate"), new
                {
                    siteId = siteId,
                    sslCertificate = sslCertificate
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public ResultObject ImportCertificate(int siteId)
        {
            // ImportCertificate(15) posts only the bare site id; this call sends no certificate
            // data.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/ImportCertificate"), siteId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> ImportCertificateAsync(int siteId)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/ImportCertificate"), siteId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public ResultObject CheckCertificate(int siteId)
        {
            // Uses the same bare-id body and ResultObject reply as ImportCertificate; only the
            // route differs.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/CheckCertificate"), siteId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> CheckCertificateAsync(int siteId)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/CheckCertificate"), siteId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The request id is sent as csrID, with that exact casing.
        /// </summary>
        public ResultObject DeleteCertificateRequest(int siteId, int csrID)
        {
            // DeleteCertificateRequest(15, 9) sends siteId 15 and csrID 9. The ResultObject reply
            // is returned unchanged.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/DeleteCertificateRequest"), new
                    {
                        siteId = siteId,
                        csrID = csrID
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> DeleteCertificateRequestAsync(int siteId, int csrID)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/DeleteCertificateRequest"), new
                {
                    siteId = siteId,
                    csrID = csrID
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Here the alternate names go under the field SANs in capitals, while the portal call
        /// below uses lowercase sans. Each matches its own route, so the two must not be made
        /// alike.
        /// </summary>
        public StringArrayResultObject InstallLetsEncryptCertificate(int siteId, string hostName, string[] SANs)
        {
            // InstallLetsEncryptCertificate(15, host, new[] { a, b }) sends siteId, hostName and
            // SANs. The client does not add the host name to the SANs array, so the server
            // receives both exactly as passed.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<StringArrayResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/InstallLetsEncryptCertificate"), new
                    {
                        siteId = siteId,
                        hostName = hostName,
                        SANs = SANs
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async install. The SANs field keeps its capital letters here too.
        /// </summary>
        public async Task<StringArrayResultObject> InstallLetsEncryptCertificateAsync(int siteId, string hostName, string[] SANs)
        {
            var response = await SendPostRequestAsync<StringArrayResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/InstallLetsEncryptCertificate"), new
                {
                    siteId = siteId,
                    hostName = hostName,
                    SANs = SANs
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The certificate object is the whole body, with no site id beside it.
        /// </summary>
        public ResultObject RenewLetsEncryptCertificate(SSLCertificate sslCertificate)
        {
            // The ResultObject reply is returned without inspection, and this method does not
            // change the certificate argument.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri(@"esWebServers/RenewLetsEncryptCertificate"), sslCertificate));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ResultObject> RenewLetsEncryptCertificateAsync(SSLCertificate sslCertificate)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri(@"esWebServers/RenewLetsEncryptCertificate"), sslCertificate);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public WebSiteHSTSSetting GetHSTSSettings(int siteItemId)
        {
            // Reads the HSTS settings for a site item id sent as a bare value. The object returned
            // has the type SetHSTSSettings takes, so it can be edited and sent back.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebSiteHSTSSetting, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetHSTSSettings"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WebSiteHSTSSetting> GetHSTSSettingsAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<WebSiteHSTSSetting, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetHSTSSettings"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The HSTS settings are nested under the field name settings, beside siteItemId.
        /// </summary>
        public void SetHSTSSettings(int siteItemId, WebSiteHSTSSetting settings)
        {
            // SetHSTSSettings(15, settings) sends siteItemId 15 and settings. Nothing is returned,
            // so the applied settings have to be read back with GetHSTSSettings.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/SetHSTSSettings"), new
                    {
                        siteItemId = siteItemId,
                        settings = settings
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form. It completes with no value after the success check.
        /// </summary>
        public async Task SetHSTSSettingsAsync(int siteItemId, WebSiteHSTSSetting settings)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/SetHSTSSettings"), new
                {
                    siteItemId = siteItemId,
                    settings = settings
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        public IpSecureFolder[] GetAllIpSecureFolders(int siteItemId)
        {
            // Lists the IP-secured folders for a site item id posted as a bare value. The array
            // comes back unchanged.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<IpSecureFolder[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetAllIpSecureFolders"), siteItemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<IpSecureFolder[]> GetAllIpSecureFoldersAsync(int siteItemId)
        {
            var response = await SendPostRequestAsync<IpSecureFolder[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetAllIpSecureFolders"), siteItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Rules are picked by website id plus a location string. Every location call below sends
        /// location as a named field.
        /// </summary>
        public WebIpSecurityAddress[] GetIpSecurityForLocation(int websiteId, string location)
        {
            // GetIpSecurityForLocation(15, "/admin") sends websiteId 15 and location "/admin". The
            // location string is not normalized, so "/admin" and "admin" reach the server as
            // different values.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<WebIpSecurityAddress[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetIpSecurityForLocation"), new
                    {
                        websiteId = websiteId,
                        location = location
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<WebIpSecurityAddress[]> GetIpSecurityForLocationAsync(int websiteId, string location)
        {
            var response = await SendPostRequestAsync<WebIpSecurityAddress[], object>(
                EnviromentHelper.GetUri(@"esWebServers/GetIpSecurityForLocation"), new
                {
                    websiteId = websiteId,
                    location = location
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public void AddIpSecurityForLocation(int websiteId, string location, WebIpSecurityAddress ipSecurityAddress)
        {
            // Three fields are sent: websiteId, location, and the entry under ipSecurityAddress.
            // This is the WordPress add body with location added.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/AddIpSecurityForLocation"), new
                    {
                        websiteId = websiteId,
                        location = location,
                        ipSecurityAddress = ipSecurityAddress
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task AddIpSecurityForLocationAsync(int websiteId, string location, WebIpSecurityAddress ipSecurityAddress)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/AddIpSecurityForLocation"), new
                {
                    websiteId = websiteId,
                    location = location,
                    ipSecurityAddress = ipSecurityAddress
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Sends a whole array under ipSecurityAddresses, which is plural. The single-entry calls
        /// use ipSecurityAddress.
        /// </summary>
        public void AddIpSecurityRangeForLocation(int websiteId, string location, WebIpSecurityAddress[] ipSecurityAddresses)
        {
            // AddIpSecurityRangeForLocation(15, "/admin", entries) sends the whole array in one
            // request rather than one request per entry, so a failure reported by the response
            // covers the whole batch.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/AddIpSecurityRangeForLocation"), new
                    {
                        websiteId = websiteId,
                        location = location,
                        ipSecurityAddresses = ipSecurityAddresses
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async range add. The plural field name ipSecurityAddresses must be kept.
        /// </summary>
        public async Task AddIpSecurityRangeForLocationAsync(int websiteId, string location, WebIpSecurityAddress[] ipSecurityAddresses)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/AddIpSecurityRangeForLocation"), new
                {
                    websiteId = websiteId,
                    location = location,
                    ipSecurityAddresses = ipSecurityAddresses
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        public void RemoveIpSecurityForLocation(int websiteId, string location, WebIpSecurityAddress ipSecurityAddress)
        {
            // Remove mirrors Add for a location exactly, with the same three field names; only the
            // route differs.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/RemoveIpSecurityForLocation"), new
                    {
                        websiteId = websiteId,
                        location = location,
                        ipSecurityAddress = ipSecurityAddress
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task RemoveIpSecurityForLocationAsync(int websiteId, string location, WebIpSecurityAddress ipSecurityAddress)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/RemoveIpSecurityForLocation"), new
                {
                    websiteId = websiteId,
                    location = location,
                    ipSecurityAddress = ipSecurityAddress
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Only the website id and location are sent. No address entry is needed to clear every
        /// rule at that location.
        /// </summary>
        public void RemoveAllIpSecurityFromLocation(int websiteId, string location)
        {
            // Both the blocking and the async form read only IsSuccess, so the number of rules
            // cleared is not reported.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/RemoveAllIpSecurityFromLocation"), new
                    {
                        websiteId = websiteId,
                        location = location
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task RemoveAllIpSecurityFromLocationAsync(int websiteId, string location)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/RemoveAllIpSecurityFromLocation"), new
                {
                    websiteId = websiteId,
                    location = location
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// The site name string is posted as a bare body value, not as a named field.
        /// </summary>
        public PortalDiscoveryResult[] DiscoverPortalInstances(string iisSiteName)
        {
            // DiscoverPortalInstances(name) posts the site name string itself as the body. The
            // PortalDiscoveryResult entries come back unchanged.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<PortalDiscoveryResult[], object>(
                    EnviromentHelper.GetUri(@"esWebServers/DiscoverPortalInstances"), iisSiteName));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<PortalDiscoveryResult[]> DiscoverPortalInstancesAsync(string iisSiteName)
        {
            var response = await SendPostRequestAsync<PortalDiscoveryResult[], object>(
                EnviromentHelper.GetUri(@"esWebServers/DiscoverPortalInstances"), iisSiteName);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Six named fields, with the alternate names in lowercase sans. The result is a
        /// LetsEncryptResult, returned as the server sends it.
        /// </summary>
        public LetsEncryptResult InstallPortalLetsEncrypt(int serviceId, string iisSiteName, string primaryHost, string[] sans, string email, int httpsPort)
        {
            // InstallPortalLetsEncrypt(3, name, host, sans, mail, 443) sends serviceId 3 and
            // httpsPort 443 as ints beside the four other values. The port is not range-checked on
            // the client, so a value such as 0 or 70000 is sent as given.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<LetsEncryptResult, object>(
                    EnviromentHelper.GetUri(@"esWebServers/InstallPortalLetsEncrypt"), new
                    {
                        serviceId = serviceId,
                        iisSiteName = iisSiteName,
                        primaryHost = primaryHost,
                        sans = sans,
                        email = email,
                        httpsPort = httpsPort
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async install, with the six fields spelled the same way, including lowercase sans.
        /// </summary>
        public async Task<LetsEncryptResult> InstallPortalLetsEncryptAsync(int serviceId, string iisSiteName, string primaryHost, string[] sans, string email, int httpsPort)
        {
            var response = await SendPostRequestAsync<LetsEncryptResult, object>(
                EnviromentHelper.GetUri(@"esWebServers/InstallPortalLetsEncrypt"), new
                {
                    serviceId = serviceId,
                    iisSiteName = iisSiteName,
                    primaryHost = primaryHost,
                    sans = sans,
                    email = email,
                    httpsPort = httpsPort
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Same body as InstallPortalLetsEncrypt, sent to a Background route with no result read.
        /// Progress is read through GetPortalLetsEncryptInstallStatus, keyed by the same serviceId
        /// and iisSiteName.
        /// </summary>
        public void StartPortalLetsEncryptBackground(int serviceId, string iisSiteName, string primaryHost, string[] sans, string email, int httpsPort)
        {
            // This body has to match InstallPortalLetsEncrypt's six fields exactly, so changing
            // one route's fields means editing four methods: both forms of both calls.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri(@"esWebServers/StartPortalLetsEncryptBackground"), new
                    {
                        serviceId = serviceId,
                        iisSiteName = iisSiteName,
                        primaryHost = primaryHost,
                        sans = sans,
                        email = email,
                        httpsPort = httpsPort
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async background start. The Task completes once this one response has been checked; it
        /// does not poll for status.
        /// </summary>
        public async Task StartPortalLetsEncryptBackgroundAsync(int serviceId, string iisSiteName, string primaryHost, string[] sans, string email, int httpsPort)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri(@"esWebServers/StartPortalLetsEncryptBackground"), new
                {
                    serviceId = serviceId,
                    iisSiteName = iisSiteName,
                    primaryHost = primaryHost,
                    sans = sans,
                    email = email,
                    httpsPort = httpsPort
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Status is looked up by the same serviceId and iisSiteName pair used to start the
        /// background install.
        /// </summary>
        public PortalLetsEncryptInstallStatus GetPortalLetsEncryptInstallStatus(int serviceId, string iisSiteName)
        {
            // GetPortalLetsEncryptInstallStatus(3, name) sends serviceId 3 and iisSiteName. These
            // two values are all that is sent, so a name that differs from the one used at start
            // is looked up as a different pair.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<PortalLetsEncryptInstallStatus, object>(
                    EnviromentHelper.GetUri(@"esWebServers/GetPortalLetsEncryptInstallStatus"), new
                    {
                        serviceId = serviceId,
                        iisSiteName = iisSiteName
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async status read, keyed by the same serviceId and iisSiteName fields.
        /// </summary>
        public async Task<PortalLetsEncryptInstallStatus> GetPortalLetsEncryptInstallStatusAsync(int serviceId, string iisSiteName)
        {
            var response = await SendPostRequestAsync<PortalLetsEncryptInstallStatus, object>(
                EnviromentHelper.GetUri(@"esWebServers/GetPortalLetsEncryptInstallStatus"), new
                {
                    serviceId = serviceId,
                    iisSiteName = iisSiteName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
    }
}
