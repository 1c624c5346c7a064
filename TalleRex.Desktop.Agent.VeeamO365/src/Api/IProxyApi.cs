/*
 * Declares proxy management with no organization argument: adding, listing, fetching, updating,
 * removing and rescanning proxies. Each operation has a synchronous form and a Task form, with or
 * without an ApiResponse wrapper. Add and the two reads return RESTProxy data. Update, removal and
 * both rescans return no payload, so their wrapped forms use ApiResponse<Object>.
 * System.Collections.Generic is imported for the List<RESTProxy> that the listing returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IProxyApi : IApiAccessor
    {
        /// <summary>
        /// Add and update both take a RESTProxyFromClient, yet only add returns the resulting
        /// RESTProxy; update returns nothing.
        /// </summary>
        RESTProxy ProxyAdd(RESTProxyFromClient body);
        ApiResponse<RESTProxy> ProxyAddWithHttpInfo(RESTProxyFromClient body);
        /// <summary>
        /// extendedView is optional on both the listing and the single fetch and defaults to null.
        /// </summary>
        List<RESTProxy> ProxyGetProxies(bool? extendedView = null);
        ApiResponse<List<RESTProxy>> ProxyGetProxiesWithHttpInfo(bool? extendedView = null);
        RESTProxy ProxyGetProxy(Guid? proxyId, bool? extendedView = null);
        ApiResponse<RESTProxy> ProxyGetProxyWithHttpInfo(Guid? proxyId, bool? extendedView = null);
        /// <summary>
        /// Removal requires both a RESTRemoveProxyOptions body and the proxy id, with the body
        /// first.
        /// </summary>
        void ProxyRemoveAction(RESTRemoveProxyOptions body, Guid? proxyId);
        ApiResponse<Object> ProxyRemoveActionWithHttpInfo(RESTRemoveProxyOptions body, Guid? proxyId);
        /// <summary>
        /// There are two rescans: ProxyRescan takes a RESTRescanOptions body and no proxy id, while
        /// ProxyRescanAction targets one proxy by id and takes no body.
        /// </summary>
        void ProxyRescan(RESTRescanOptions body);
        ApiResponse<Object> ProxyRescanWithHttpInfo(RESTRescanOptions body);
        void ProxyRescanAction(Guid? proxyId);
        ApiResponse<Object> ProxyRescanActionWithHttpInfo(Guid? proxyId);
        void ProxyUpdate(RESTProxyFromClient body, Guid? proxyId);
        ApiResponse<Object> ProxyUpdateWithHttpInfo(RESTProxyFromClient body, Guid? proxyId);
        System.Threading.Tasks.Task<RESTProxy> ProxyAddAsync(RESTProxyFromClient body);
        System.Threading.Tasks.Task<ApiResponse<RESTProxy>> ProxyAddAsyncWithHttpInfo(RESTProxyFromClient body);
        System.Threading.Tasks.Task<List<RESTProxy>> ProxyGetProxiesAsync(bool? extendedView = null);
        System.Threading.Tasks.Task<ApiResponse<List<RESTProxy>>> ProxyGetProxiesAsyncWithHttpInfo(bool? extendedView = null);
        System.Threading.Tasks.Task<RESTProxy> ProxyGetProxyAsync(Guid? proxyId, bool? extendedView = null);
        System.Threading.Tasks.Task<ApiResponse<RESTProxy>> ProxyGetProxyAsyncWithHttpInfo(Guid? proxyId, bool? extendedView = null);
        System.Threading.Tasks.Task ProxyRemoveActionAsync(RESTRemoveProxyOptions body, Guid? proxyId);
        System.Threading.Tasks.Task<ApiResponse<Object>> ProxyRemoveActionAsyncWithHttpInfo(RESTRemoveProxyOptions body, Guid? proxyId);
        System.Threading.Tasks.Task ProxyRescanAsync(RESTRescanOptions body);
        System.Threading.Tasks.Task<ApiResponse<Object>> ProxyRescanAsyncWithHttpInfo(RESTRescanOptions body);
        System.Threading.Tasks.Task ProxyRescanActionAsync(Guid? proxyId);
        System.Threading.Tasks.Task<ApiResponse<Object>> ProxyRescanActionAsyncWithHttpInfo(Guid? proxyId);
        System.Threading.Tasks.Task ProxyUpdateAsync(RESTProxyFromClient body, Guid? proxyId);
        System.Threading.Tasks.Task<ApiResponse<Object>> ProxyUpdateAsyncWithHttpInfo(RESTProxyFromClient body, Guid? proxyId);
    }
}
