/*
 * Manages Skype for Business Online federation for an item: it reads and writes tenant federation
 * settings and adds, removes or changes allowed federation domains. Each action uses a freshly
 * configured enterprise server proxy. Every action except the Test probe is POST and catches all
 * exceptions, returning a JSON error. GetErrorMessage trims that error text to the embedded
 * ApplicationException message when one is present.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Portal;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Controllers.SkypeOnline
{
    [Authorize]
    public class SkypeOnlineController : ApiController
    {
        [HttpGet]
        public string Test()
        {
            // Fixed reply that can be used to confirm the controller is reachable.
            return "OK";
        }

        [HttpPost]
        public IHttpActionResult FederationSettings(int itemId)
        {
            try
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                var settings = service.GetFederationSettings(itemId);
                return JsonResultData<TenantFederationSettings>.Build(settings, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = GetErrorMessage(ex) }, Request);
            }
        }
        
        [HttpPost]
        public IHttpActionResult SetFederationSettings(int itemId, FederationExternalAccessType accessType, bool allowPublicUsers)
        {
            try
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                var settings = new TenantFederationSettings() { ExternalAccessType = accessType, AllowPublicUsers = allowPublicUsers};
                // The settings returned by the service replace the ones sent, so the client sees
                // the values the service reports after the update.
                settings = service.SetFederationSettings(itemId, settings);
                return JsonResultData<TenantFederationSettings>.Build(settings, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = GetErrorMessage(ex) }, Request);
            }
        }

        [HttpPost]
        public IHttpActionResult AddFederationDomain(int itemId, string domain)
        {
            try
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                // The reply is the domain list the service returns after the addition, not just
                // the new domain.
                var domains = service.AddSkypeOnlineFederationDomain(itemId, domain);
                return JsonResultData<FederationDomain[]>.Build(domains, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = GetErrorMessage(ex) }, Request);
            }
        }

        [HttpPost]
        public IHttpActionResult RemoveFederationDomain(int itemId, string domain, int status)
        {
            try
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                // The integer status is cast straight to DomainStatus, and C# accepts any int
                // here, even one with no named value.
                var domains = service.RemoveSkypeOnlineFederationDomain(itemId, new FederationDomain(){Domain = domain, Status = (DomainStatus)status});
                return JsonResultData<FederationDomain[]>.Build(domains, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = GetErrorMessage(ex) }, Request);
            }
        }

        /// <summary>
        /// If the message contains "System.ApplicationException:", everything from there to the end
        /// is kept with that prefix removed; otherwise the whole message is returned. Example:
        /// "Server error ---&gt; System.ApplicationException: Domain exists" becomes " Domain
        /// exists", with the leading space kept.
        /// </summary>
        private static string GetErrorMessage(Exception ex)
        {
            var match = Regex.Match(ex.Message, @"System\.ApplicationException:[\s\S]*");
            return match.Success ? Regex.Replace(match.Value, @"^System\.ApplicationException:", "") : ex.Message;
        }
        [HttpPost]
        public IHttpActionResult ChangeFederationDomain(int itemId, string domainOld, string domainNew, int status)
        {
            try
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                // Both domain names and the status go to the service as given, and the reply is
                // the resulting domain list.
                var domains = service.ChangeFederationDomain(itemId, domainOld, domainNew, (DomainStatus)status);
                return JsonResultData<FederationDomain[]>.Build(domains, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = GetErrorMessage(ex) }, Request);
            }
        }

        [HttpPost]
        public IHttpActionResult SetFederationExternalAccessType(int itemId, int accessType)
        {
            try
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                // The int is cast to FederationExternalAccessType, and the reply is a domain list,
                // not the settings object.
                var domains = service.SetFederationExternalAccessType(itemId, (FederationExternalAccessType)accessType);
                return JsonResultData<FederationDomain[]>.Build(domains, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = GetErrorMessage(ex) }, Request);
            }
        }

        [HttpPost]
        public IHttpActionResult SetFederationAllowPublicUsers(int itemId, bool allow)
        {
            try
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                service.SetFederationAllowPublicUsers(itemId, allow);
                // The service result is not read. The reply echoes the requested flag once the
                // call returns without throwing.
                return JsonResultData<bool>.Build(allow, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = GetErrorMessage(ex) }, Request);
            }
        }

    }
}
