/*
 * Publishes one Office 365 organization setting under the CommonPolicy WSE policy rather than the
 * ServerPolicy used by the other services here. It returns only the guest-user redirect page, not
 * the full settings object.
 */
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.ResultObjects;
using Microsoft.Web.Services3;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;


namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// Summary description for esOrganizationsOpen
    /// </summary>
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [PolicyAttribute("CommonPolicy")]
    public class esOrganizationsOpen : System.Web.Services.WebService
    {
        [WebMethod]
        [OperationContract]
        [WebGet]
        public OrganizationO365Settings GetOrganizationO365Settings(int itemId)
        {
            OrganizationO365Settings q = OrganizationController.GetOrganizationO365Settings(itemId);
            // A fresh object is built with only GuestUsersRedirectPage copied, so no other setting
            // leaves through this endpoint. If the controller returns null, the ?. operator yields
            // null, and the caller still receives an object whose redirect page is null.
            return new OrganizationO365Settings { GuestUsersRedirectPage = q?.GuestUsersRedirectPage };
        }
    }
}
