/*
 * Base class for authorized portal API controllers. It supplies properties that hand out
 * configured enterprise server proxies, and endpoints that list selectable service levels and
 * organization locations and report whether a service level must be chosen. Each endpoint catches
 * every exception and returns its message inside a JSON error object instead of failing the
 * request. Service-level eligibility compares the support service levels with the organization's
 * quota statistics, while IsServiceLevelRequired also checks the package's resource groups.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal;
using TalleRex.WebPortal.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.Portal.Modules
{
	[Authorize]
	public class BaseController : ApiController
	{
        [HttpGet, Route("api/Base/GetAvailableServiceLevels")]
        public IHttpActionResult GetAvailableServiceLevels(int itemId)
        {
            try
            {
                var organizationStatistics = EsOrganizations.GetOrganizationStatisticsByOrganization(itemId);

                var result = new List<object>();

                // A level is added as an id/text pair, with the id as a string, only if its quota
                // still has room.
                foreach (var serviceLevel in EsOrganizations.GetSupportServiceLevels())
                    if (CheckServiceLevelQuota(serviceLevel, organizationStatistics.ServiceLevels))
                        result.Add(new { id = serviceLevel.LevelId.ToString(), text = serviceLevel.LevelName });
                
                return JsonResultData<object>.Build(result, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = ex.Message }, Request);
            }
        }

        /// <summary>
        /// A level is offered only if a matching quota exists and is either unlimited or not yet
        /// used up. Example: quota "ServiceLevel.Gold" matches level "Gold". Allocated 5 with used
        /// 5 gives false, allocated 5 with used 4 gives true, and allocated -1 always gives true.
        /// </summary>
        private static bool CheckServiceLevelQuota(ServiceLevel serviceLevel, List<QuotaValueInfo> quotas)
        {
            // Every occurrence of "ServiceLevel." is removed before an exact, case-sensitive
            // comparison with the level name, and the first match wins.
            var quotaValue = quotas.FirstOrDefault(q => q.QuotaName.Replace("ServiceLevel.", "") == serviceLevel.LevelName);

            if (quotaValue == null)
                return false;
                
            if (quotaValue.QuotaAllocatedValue == -1)
                return true;
            
            return quotaValue.QuotaAllocatedValue > quotaValue.QuotaUsedValue;
        }

        [HttpGet, Route("api/Base/IsServiceLevelRequired")]
        public IHttpActionResult IsServiceLevelRequired(int itemId, int spaceId)
        {
            try
            {
                // The package check runs first, so the organization is queried only when the
                // package has a "Service Levels" group.
                if ( IsServiceLevelEnabled(spaceId) && EsOrganizations.CheckIsServiceLevelRequired(itemId))
                    return JsonResultData<object>.Build(true, Request);
                
                return JsonResultData<object>.Build(false, Request);    
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = ex.Message }, Request);
            }
        }

        /// <summary>
        /// No caching happens here: a fresh context is fetched on every call. The flat GroupsArray
        /// and QuotasArray are copied into the keyed Groups and Quotas collections so lookups by
        /// name work. A missing context becomes an empty PackageContext, and any exception,
        /// including one from adding a repeated name, yields null.
        /// </summary>
        protected PackageContext GetCachedPackageContext(int packageId)
        {
            try
            {
                var cntx = EsPackages.GetPackageContext(packageId);

                if (cntx != null)
                {
                    foreach (var group in cntx.GroupsArray)
                    {
                        cntx.Groups.Add(group.GroupName, group);
                    }

                    foreach (var q in cntx.QuotasArray)
                    {
                        cntx.Quotas.Add(q.QuotaName, q);
                    }
                }
                else
                {
                    cntx = new PackageContext();
                }

                return cntx;
            }
            catch
            {
                return null;
            }
        }

        protected bool IsServiceLevelEnabled(int packageId)
        {
            // If the context lookup returned null, this line throws. IsServiceLevelRequired
            // catches that and returns an error payload.
            return GetCachedPackageContext(packageId).Groups.ContainsKey("Service Levels");
        }

        [HttpGet, Route("api/Base/GetOrganizationLocations")]
        public IHttpActionResult GetOrganizationLocations(int itemId)
        {
            try
            {
                var service = new esOrganizations();
                PortalUtils.ConfigureEnterpriseServerProxy(service);

                var locations = service.GetOrganizationLocations(itemId).Select(location => new { id = location.Id.ToString(), text = location.LocationName }).ToList();
                // A "Default" entry with id "0" is always placed first, ahead of the
                // organization's own locations.
                locations.Insert(0, new { id = "0", text = "Default" });

                return JsonResultData<object>.Build(locations, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = ex.Message }, Request);
            }
        }
        
	    protected string BaseUrl
		{
			get
			{
				var strAuthority = Request.RequestUri.Authority;
				return Request.RequestUri.Scheme + Uri.SchemeDelimiter + strAuthority;
			}
		}

        /// <summary>
        /// Each read of this property, or of the sibling proxy properties, creates and configures a
        /// new proxy. Repeated reads in one request therefore produce separate objects.
        /// </summary>
        protected esOrganizations EsOrganizations
        {
            get
            {
                var service = new esOrganizations();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                return service;
            }
        }

		protected esExchangeOnline EsExchangeOnline
		{
			get
			{
				var service = new esExchangeOnline();
				PortalUtils.ConfigureEnterpriseServerProxy(service);
				return service;
			}
		}

		protected esExchangeServer EsExchangeServer
		{
			get
			{
				var service = new esExchangeServer();
				PortalUtils.ConfigureEnterpriseServerProxy(service);
				return service;
			}
		}

		protected esMicrosoftOnlineServices EsMicrosoftOnline
		{
			get
			{
				var service = new esMicrosoftOnlineServices();
				PortalUtils.ConfigureEnterpriseServerProxy(service);
				return service;
			}
		}

		protected esPackages EsPackages
		{
			get
			{
				var service = new esPackages();
				PortalUtils.ConfigureEnterpriseServerProxy(service);
				return service;
			}
		}

		protected esUsers EsUsers
		{
			get
			{
				var service = new esUsers();
				PortalUtils.ConfigureEnterpriseServerProxy(service);
				return service;
			}
		}

		protected esTasks EsTasks
		{
			get
			{
				var service = new esTasks();
				PortalUtils.ConfigureEnterpriseServerProxy(service);
				return service;
			}
		}

		protected string GetSharedLocalizedString(string text)
		{
			return PortalUtils.GetSharedLocalizedString("TalleRex", text);
		}
	}
}
