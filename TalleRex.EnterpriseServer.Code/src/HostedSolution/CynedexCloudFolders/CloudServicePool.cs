/*
 * Spreads calls across a set of cloud folder services, invoking the named proxy method by
 * reflection on one randomly picked service and moving on to another when it throws. Services that
 * failed during a call that later succeeded are stored in the shared memory cache for 60 seconds
 * under a per-domain key, and GetWorkingServices skips them until the entry expires. If every
 * service is marked down, all of them are tried again rather than none. When every candidate
 * throws, one exception carrying each service's error text is raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Providers.Base.Web;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;

public class CloudServicePool
{
    /// <summary>
    /// Seconds a failed service stays marked down, counted from when it was first marked, since the
    /// expiry is absolute.
    /// </summary>
    private const int CACHE_TIMEOUT = 60;
    private const string CACHE_KEY_PREFIX = "CloudDownServices";
    private static readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;
    /// <summary>
    /// Static, so every pool in the process shares it while writing down-service entries.
    /// </summary>
    private static readonly object ForLock = new();
    private readonly string _cacheKey;

    private readonly IMemoryCache _cache;
    private readonly ICynedexCloudFoldersController _enterpriseStorageController;
    private readonly Defer<IServerController> _serverController;
    private readonly List<int> _serviceIds;
    private readonly ITaskManager _taskManager;

    public CloudServicePool(
        string domain, List<int> serviceIds,
        ITaskManager taskManager,
        ICynedexCloudFoldersController enterpriseStorageController,
        Defer<IServerController> serverController,
        IMemoryCache cache)
    {
        _cache = cache;
        _serverController = serverController;
        _enterpriseStorageController = enterpriseStorageController;
        _taskManager = taskManager;
        _serviceIds = serviceIds;
        // Per-domain key, e.g. domain "corp" gives "CloudDownServices_corp", and service 7 is then
        // stored as "CloudDownServices_corp_7".
        _cacheKey = CACHE_KEY_PREFIX + "_" + domain;
    }

    public bool SetFolderWebDavRules(string organizationId, string folder, string storageDomain, WebDavFolderRule[] rules)
    {
        return Execute<bool>(nameof(SetFolderWebDavRules), organizationId, folder, storageDomain, rules);
    }

    public WebDavFolderRule[] GetFolderWebDavRules(string organizationId, string folder, string storageDomain)
    {
        return Execute<WebDavFolderRule[]>(nameof(GetFolderWebDavRules), organizationId, folder, storageDomain);
    }

    public bool CheckFileServicesInstallation()
    {
        throw new NotImplementedException("Please use the direct service call for this method");
    }

    public void MoveFolder(string oldPath, string newPath)
    {
        Execute<object>(nameof(MoveFolder), oldPath, newPath);
    }

    public bool SiteExists(string siteId)
    {
        return Execute<bool>(nameof(SiteExists), siteId);
    }

    public bool VirtualDirectoryExists(string siteId, string directoryName)
    {
        return Execute<bool>(nameof(VirtualDirectoryExists), siteId, directoryName);
    }

    public void DeleteVirtualDirectory(string siteId, string directoryName)
    {
        Execute<object>(nameof(DeleteVirtualDirectory), siteId, directoryName);
    }

    private T Execute<T>(string method, params object[] args)
    {
        var errorMessage = $"Error in the method: {method}. Services: ";
        var errServiceIds = new List<int>();

        var workingServices = GetWorkingServices();

        // Zero when nothing is cached as down, and also when everything is, because
        // GetWorkingServices then returns the full list; e.g. 1 cached id out of 3 logs "1 of 3".
        var nErrorServices = _serviceIds.Count - workingServices.Count;
        if (nErrorServices > 0)
            _taskManager.WriteWarning($"{nErrorServices} of {_serviceIds.Count} services is down. We won't use down one for now.");

        while (workingServices.Any())
        {
            var currentServiceId = workingServices.Random();
            var service = default(CynedexCloudFoldersProxy);
            try
            {
                service = _enterpriseStorageController.GetCloudFolderService(currentServiceId);

                // InvokeMember wraps exceptions thrown inside the proxy method in
                // TargetInvocationException, which is why the catch also records the inner
                // exception. args must match the proxy method's parameters in order and type.
                var ret = service.GetType().InvokeMember(method, global::System.Reflection.BindingFlags.InvokeMethod | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance, null, service, args);
                // Failed services are cached only once some service succeeds; if all of them fail,
                // the loop ends in the throw below and none are recorded.
                AddFailedServices(errServiceIds, errorMessage);

                return (T)ret;
            }
            catch (Exception e)
            {
                errorMessage += $"{currentServiceId} - '{service?.ServerUrl}' failed with message: {e.Message} ({e.HResult}, {e.GetType()}). " +
                                $"*** Inner exception: {e.InnerException?.Message} ({e.InnerException?.GetType()}). |||";
                errServiceIds.Add(currentServiceId);
                // Removing the id stops the loop from retrying it; the list is a copy, so
                // _serviceIds is untouched.
                workingServices.Remove(currentServiceId);
            }
        }

        // Also reached, with no service details in the message, when _serviceIds is empty.
        throw new Exception(errorMessage);
    }

    public int GetWorkingServiceId()
    {
        return GetWorkingServices().Random();
    }

    public StringDictionary GetWorkingServiceSettings()
    {
        return _serverController.Value.GetServiceSettings(GetWorkingServiceId());
    }

    private List<int> GetWorkingServices()
    {
        var servicesInGoodHealth = _serviceIds.Where(i => !IsErrorService(i)).ToList();
        // ToList copies the list so that Execute's removals never change _serviceIds.
        if (!servicesInGoodHealth.Any()) return _serviceIds.ToList(); // never return an empty list.

        return servicesInGoodHealth;
    }

    private bool IsErrorService(int serviceId)
    {
        return _cache.TryGetValue(_cacheKey + $"_{serviceId}", out _);
    }

    private void AddFailedServices(List<int> errServiceIds, string errMessage)
    {
        if (errServiceIds.Any())
            _taskManager.WriteWarning("Cloud Service Pool: executed successfully but not all services are in good health. " + errMessage);

        lock (ForLock)
        {
            foreach (var serviceId in errServiceIds)
            {
                // Skipping ids that are already cached keeps their first expiry instead of pushing
                // it forward.
                if (IsErrorService(serviceId)) continue;

                var options = new MemoryCacheEntryOptions().SetAbsoluteExpiration(DateTime.Now.AddSeconds(CACHE_TIMEOUT));

                _cache.Set(_cacheKey + $"_{serviceId}", serviceId, options);
            }
        }
    }

    public void DeleteAllWebDavRules(string organizationId, string folder, string storageDomain)
    {
        Execute<object>(nameof(DeleteAllWebDavRules), organizationId, folder, storageDomain);
    }
}
