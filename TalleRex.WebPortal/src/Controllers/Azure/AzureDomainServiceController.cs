/*
 * Lists the Azure resource groups and virtual networks for an item as JSON, and adds placeholder
 * entries so the client can offer a create-new choice. Each action builds an
 * esMicrosoftOnlineServices object and configures it through
 * PortalUtils.ConfigureEnterpriseServerProxy before calling it. Any exception is returned as a
 * JSON object with an Error field instead of an HTTP error status.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.WebPortal.Models;
using System;
using System.Linq;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.Azure
{
    [Authorize]
    public class AzureDomainServiceController : ApiController {
        [HttpPost]
        public IHttpActionResult GetResourceGroups(int itemId) {
            try {
                var es = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(es);
                var retVal = es.GetAzureResourceGroups(itemId).ToList();
                // The placeholder goes at index 0 so it is the first choice; Name is its only set
                // property.
                retVal.Insert(0, new Providers.Base.MicrosoftOnlineServices.AzureRM.AzureResourceGroup { Name = "Create New Resource Group" }); // @Localize Do not localize
                return JsonResultData<Providers.Base.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[]>.Build(retVal.ToArray(), Request);
            }
            catch (Exception e) {
                return JsonResultData<object>.Build(new { Error = e.Message }, Request);
            }
        }

        [HttpPost]
        public IHttpActionResult GetVirtualNetworks(int itemId, string resourceGroupName)
        {
            try
            {
                var es = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(es);
                var retVal = es.GetAzureVirtualNetworks(itemId, resourceGroupName).ToList();
                retVal.Insert(0, new Providers.Base.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork { Name = "Create New Virtual Network" }); // @Localize Do not localize
                // Every entry gets a "Create New Subnet" entry appended as its last subnet,
                // including the placeholder network at index 0.
                foreach (var vNet in retVal)
                {
                    var subnets = vNet.Subnets.ToList();
                    subnets.Add(new Providers.Base.MicrosoftOnlineServices.AzureRM.AzureSubnet { Name = "Create New Subnet" });
                    vNet.Subnets = subnets.ToArray();
                }
                return JsonResultData<Providers.Base.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[]>.Build(retVal.ToArray(), Request);
            }
            catch (Exception e)
            {
                return JsonResultData<object>.Build(new { Error = e.Message }, Request);
            }
        }
    }
}
