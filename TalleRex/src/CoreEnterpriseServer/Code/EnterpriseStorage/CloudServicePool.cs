using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;

namespace TalleRex.CoreEnterpriseServer.Code.EnterpriseStorage
{
    /// <summary>
    /// Spreads shared-folder calls over several storage services. A service that fails is skipped
    /// for CACHE_TIMEOUT seconds, through entries in a shared memory cache keyed per domain and
    /// service.
    /// </summary>
    public class CloudServicePool
    {
        private static readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;
        private static readonly object ForLock = new object();

        /// <summary>
        /// Cache timeout in seconds
        /// </summary>
        private const int CACHE_TIMEOUT = 60; // 1 minute

        /// <summary>
        /// General cache key
        /// </summary>
        private const string CACHE_KEY_PREFIX = "CloudDownServices";

        /// <summary>
        /// Cache key for Shared Folder Service
        /// </summary>
        private readonly string _cacheKey;

        /// <summary>
        /// List of Shared Folder Service ids
        /// </summary>
        private readonly List<int> _serviceIds;

        /// <summary>
        /// Task manager
        /// </summary>
        private readonly Lazy<ITaskManager> _taskManager;

        private readonly Lazy<IServerController> _serverController;

        private readonly IEnterpriseStorageController _enterpriseStorageController;
        private readonly IMemoryCache _cache;

        /// <summary>
        /// Shared Folder Service Pool Manager constructor
        /// </summary>
        /// <param name="domain">storage domain name</param>
        /// <param name="serviceIds">list off service ids (from the same domain)</param>
        /// <param name="taskManager">current task manager</param>
        /// <param name="enterpriseStorageController">storage controller to be used to get all Shared Folder WS clients</param>
        public CloudServicePool(string domain, List<int> serviceIds, Lazy<ITaskManager> taskManager,
            IEnterpriseStorageController enterpriseStorageController, Lazy<IServerController> serverController,
            IMemoryCache cache)
        {
            _cache = cache;
            _serverController = serverController;
            _enterpriseStorageController = enterpriseStorageController;
            _taskManager = taskManager;
            _serviceIds = serviceIds;
            // Per-service keys then look like "CloudDownServices_{domain}_{serviceId}", so pools
            // for different domains do not mark each other's services as down.
            _cacheKey = CACHE_KEY_PREFIX + "_" + domain;
        }

        /// <summary>
        /// Retrieve a random working Shared Folder web service and use it to execute the corresponding action.
        /// If a service fails another working service is tried, and the faulty service(s)
        /// will be skipped temporarily in a transparent way.
        /// </summary>
        /// <typeparam name="T">action return type</typeparam>
        /// <param name="method">method to execute</param>
        /// <param name="args">method parameters</param>
        /// <returns>Method result</returns>
        private T Execute<T>(string method, params object[] args)
        {
            var errMessage = "Error in the method: " + method + ". Services: ";

            // remember services that failed
            var errServiceIds = new List<int>();

            // Get back a list of Shared Folder services, omitting any services marked not working
            var workingServiceIds = GetWorkingServices();

            // Check and warn if some services are down
            var cnt = _serviceIds.Count - workingServiceIds.Count;
            if (cnt > 0)
            {
                _taskManager.Value.WriteWarning(
                    $"{cnt} of {_serviceIds.Count} services is down. We won't use down one for now.");
            }

            // A random working service is tried on each pass. A failed one is removed from the
            // candidates and the next pass tries another, until a call succeeds or none are left.
            while (workingServiceIds.Any())
            {
                TalleRex.CoreEsToServerProxy.Proxy.EnterpriseStorage service = null;
                int serviceId = TalleRex.EnterpriseServer.Utils.Random(workingServiceIds);

                try
                {
                    service = _enterpriseStorageController.GetCloudFolderService(serviceId);
                    // The call is made by reflection, so the method name must match a public
                    // instance method on the proxy, and args must fit its parameters.
                    var result = service.GetType().InvokeMember(method,
                        BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public, null, service, args);

                    // log services problem
                    AddFailedServices(errServiceIds, errMessage);

                    return (T)result;
                }
                catch (Exception err)
                {
                    errMessage += $"{serviceId} - '{service?.ServerUrl}' failed with message: {err.Message} ({err.HResult}, {err.GetType()}). " +
                                  $"*** Inner exception: {err.InnerException?.Message} ({err.InnerException?.GetType()}). |||";
                    errServiceIds.Add(serviceId);

                    // remove faulty service from working array
                    workingServiceIds.Remove(serviceId);
                }
            }

            // Reached only when every candidate failed. The message lists each service id, URL and
            // error.
            throw new Exception(errMessage);
        }

        /// <summary>
        /// Random service id
        /// </summary>
        /// <returns>Random service id</returns>
        public int GetWorkingServiceId()
        {
            // Uses the same fallback as GetWorkingServices, so this returns an id even when every
            // service is marked down.
            return TalleRex.EnterpriseServer.Utils.Random(GetWorkingServices());
        }

        public StringDictionary GetWorkingServiceSettings()
        {
            return _serverController.Value.GetServiceSettings(GetWorkingServiceId());
        }

        public bool SetFolderWebDavRules(
            string organizationId,
            string folder,
            string storageDomain,
            Core.Common.Web.WebDavFolderRule[] rules)
        {
            return Execute <bool>("SetFolderWebDavRules", organizationId, folder, storageDomain, rules);
        }

        public Core.Common.Web.WebDavFolderRule[] GetFolderWebDavRules(
            string organizationId,
            string folder,
            string storageDomain)
        {
            return Execute<Core.Common.Web.WebDavFolderRule[]>("GetFolderWebDavRules", organizationId, folder, storageDomain);
        }

        public bool CheckFileServicesInstallation()
        {
            throw new NotImplementedException("Please use the direct service call for this method");
        }

        public void MoveFolder(string oldPath, string newPath)
        {
            Execute<object>("MoveFolder", oldPath, newPath);
        }

        public bool SiteExists(string siteId)
        {
            return Execute<bool>("SiteExists", siteId);
        }

        public bool VirtualDirectoryExists(string siteId, string directoryName)
        {
            return Execute<bool>("VirtualDirectoryExists", siteId, directoryName);
        }

        public void DeleteVirtualDirectory(string siteId, string directoryName)
        {
            Execute<object>("DeleteVirtualDirectory", siteId, directoryName);
        }

        #region Service failure management

        private List<int> GetWorkingServices()
        {
            var workingServiceIds = _serviceIds.Where(i => !IsErrorService(i)).ToList();
            // When every service is marked down, the full list is used, so calls are still
            // attempted rather than refused outright.
            return !workingServiceIds.Any() ? _serviceIds.ToList() : workingServiceIds;
        }

        private bool IsErrorService(int serviceId)
        {
            // Only the presence of the cache entry matters. Its stored value is ignored.
            return _cache.TryGetValue(_cacheKey + "_" + serviceId, out object value);
        }

        private void AddFailedServices(List<int> errServiceIds, string errMessage)
        {
            if (errServiceIds.Any())
            {
                _taskManager.Value.WriteWarning("Cloud Service Pool: executed successfully but not all services are in good health. " + errMessage);
            }

            // Checking and setting under the lock keeps a service that is already marked from
            // having its expiry pushed back by a second failure.
            lock (ForLock)
            {
                foreach (int id in errServiceIds)
                {
                    if (!IsErrorService(id))
                    {
                        // Absolute expiration means a service is retried 60 seconds after it was
                        // first marked, however many calls fail meanwhile.
                        _cache.Set(
                            _cacheKey + "_" + id,
                            id,
                            new MemoryCacheEntryOptions().SetAbsoluteExpiration(
                                TimeSpan.FromSeconds(CACHE_TIMEOUT)));
                    }
                }
            }
        }

        #endregion Service failure management
    }
}
