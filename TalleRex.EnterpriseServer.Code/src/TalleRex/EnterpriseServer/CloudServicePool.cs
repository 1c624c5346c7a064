/*
 * Sends each IEnterpriseStorage call to one cloud folder service from a pool of service ids,
 * trying another id from the pool whenever the call throws. After a call succeeds, the ids that
 * failed on the way are stored in the ASP.NET cache for 60 seconds under a per-domain key.
 * GetWorkingServices skips those ids while at least one unmarked id remains. If every attempt
 * fails, one exception holding all the collected error text is thrown, and in that case no id is
 * marked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Providers.EnterpriseStorage;
using TalleRex.Providers.Web;

namespace TalleRex.EnterpriseServer
{
    public class CloudServicePool : IEnterpriseStorage
    {
        /// <summary>
        /// Seconds a failed service stays marked as down; the entry uses an absolute expiration, so
        /// reading it does not extend it.
        /// </summary>
        private const int CACHE_TIMEOUT = 60; //sec
        private const string CACHE_KEY_PREFIX = "CloudDownServices";

        /// <summary>
        /// Cache entries are named "&lt;this key&gt;_&lt;serviceId&gt;"; the ASP.NET cache is
        /// application-wide, so all pools built for the same domain see the same down-marks.
        /// </summary>
        private readonly string _cacheKey;
        private readonly List<int> _serviceIds;
        private static readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;

        /// <summary>
        /// Static, so one lock covers every pool instance while failed ids are being written to the
        /// cache.
        /// </summary>
        private static readonly object ForLock = new object();

        public CloudServicePool(string domain, List<int> serviceIds)
        {
            _serviceIds = serviceIds;
            // Example: domain "a.com" gives the key "CloudDownServices_a.com", and service 5 is
            // then stored as "CloudDownServices_a.com_5".
            _cacheKey = CACHE_KEY_PREFIX+"_"+domain;
            }

        #region IEnterpriseStorage implementation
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
        #endregion

        /// <summary>
        /// Calls the method by name through reflection, so args must match that method's parameters
        /// in number and order, and the result is cast to T; void methods return null, which is why
        /// they use T = object.
        /// </summary>
        private T Execute<T>(string method, params object[] args)
        {
            // to collect error messages to explain the user what happened, but only if all services fail
            var errMessage = "Error in the method: " + method + ". Services: ";
            var errServiceIds = new List<int>();

            var workingServices = GetWorkingServices();
            // Example: with 3 ids of which 1 is cached as down, diff is 1 and a warning is
            // written; when all 3 are cached, GetWorkingServices returns the full list, diff is 0
            // and no warning is written.
            var diff = _serviceIds.Count - workingServices.Count;
            if (diff > 0)
            {
                TaskManager.WriteWarning($"{diff} of {_serviceIds.Count} services is down. We won't use down one for now.");
            }

            // Each failure removes its id from the candidates, so there are at most as many
            // attempts as working ids, and no id is tried twice in one call.
            while (workingServices.Any()) // foreach service
            {
                TalleRex.Providers.EnterpriseStorage.EnterpriseStorage service = null;
                var id = Utils.Random(workingServices);
                try
                {
                    service = EnterpriseStorageController.GetCloudFolderService(id);

                    // Type.InvokeMember wraps an exception thrown by the invoked method in a
                    // TargetInvocationException, so the real cause is in InnerException, which is
                    // why the catch records both messages.
                    var ret = service.GetType().InvokeMember(method,
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        service,
                        args);

                    // Failed ids are marked only once some service has succeeded, so their down
                    // state is kept only when a healthy alternative was found.
                    AddFailedServices(errServiceIds, errMessage);
                    return (T) ret;
                }
                catch (Exception ex)
                {
                    // Each failure appends its id, URL, message, HResult and exception types, with
                    // "|||" as separator. This grows the text used in the final exception and in
                    // the success warning.
                    errMessage +=
                        $"{id} - '{service?.Url}' failed with message: {ex.Message} ({ex.HResult}, {ex.GetType()}). " +
                        $"*** Inner exception: {ex.InnerException?.Message} ({ex.InnerException?.GetType()}). |||";
                    errServiceIds.Add(id);
                    workingServices.Remove(id);
                }
            }
            // Reached only after every candidate has thrown; the failed ids are not cached here.
            throw new Exception(errMessage);
        }
        public int GetWorkingServiceId()
        {
            return Utils.Random(GetWorkingServices());
        }
        public System.Collections.Specialized.StringDictionary GetWorkingServiceSettings()
        {
            return ServerController.GetServiceSettings(GetWorkingServiceId());
        }

        /// <summary>
        /// Falls back to the full list when all ids are marked down, so a call is still attempted
        /// instead of failing with no candidates.
        /// </summary>
        private List<int> GetWorkingServices()
        {
            var ret = _serviceIds.Where(i => !IsErrorService(i)).ToList();
            return ret.Any() ? ret : _serviceIds; // if all services with error, still try to use them
        }

        private bool IsErrorService(int serviceId)
        {
            // Without a current HttpContext the expression is null, so every service counts as
            // working and nothing is ever marked.
            return HttpContext.Current?.Cache[$"{_cacheKey}_{serviceId}"] != null;
        }

        private void AddFailedServices(List<int> errServiceIds, string errMessage)
        {
            if (errServiceIds.Any())
            {
                TaskManager.WriteWarning("Cloud Service Pool: executed successfully but not all services are in good health. " + errMessage);
            }

            lock (ForLock)
            { 
                foreach (var serviceId in errServiceIds)
                {
                    // Checked again under the lock because another request may have marked the
                    // same id after this call's failures were collected; this keeps the first
                    // entry's expiry unchanged.
                    var needToInsert = !IsErrorService(serviceId); // check if it was inserted concurrently
                    if (needToInsert)
                    {
                        HttpContext.Current?.Cache.Insert($"{_cacheKey}_{serviceId}", serviceId, null, DateTime.Now.AddSeconds(CACHE_TIMEOUT), NoSlidingExpiration);
                    }
                }
            }
        }
    }
}
