/*
 * Exposes SharePoint Online site collection and storage operations for an organization item over
 * ASMX and WCF, with each REST call bound to a verb through WebGet or WebInvoke. Every method
 * forwards to SharePointOnlineController and returns its result unchanged. Only the three
 * single-collection methods (get, add and remove) carry MethodAccess attributes naming a role area
 * and the access level needed. The two listing calls fix the storage-usage flag to true, so
 * callers cannot ask for a listing without it.
 */
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;
using TalleRex.Core.Web.Security;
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
    /// Summary description for esSharePointOnline
    /// </summary>
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [PolicyAttribute("ServerPolicy")]
    public class esSharePointOnline : System.Web.Services.WebService
    {
        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool CheckAccessToDefaultSite(int itemId)
        {
            return SharePointOnlineController.CheckAccessToDefaultSite(itemId);
        }

        [WebGet]
        [OperationContract]
        [WebMethod]
        public SharePointOnlineSiteCollectionListPaged GetSharePointOnlineSiteCollectionsPaged(int packageId, int organizationId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {
            // The public name differs from the controller method it maps to,
            // GetSiteCollectionsPaged. packageId and organizationId both go before the filter
            // arguments.
            return SharePointOnlineController.GetSiteCollectionsPaged(packageId, organizationId, filterColumn, filterValue,
                sortColumn, startRow, maximumRows, true); //IncludeStorageUsage
        }

        /// <summary>
        /// The MethodAccess attribute asks for Read access to sharepoint_online_sitecollections
        /// under SpaceExchangeServer.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        [MethodAccess("SpaceExchangeServer", "sharepoint_online_sitecollections", RoleAccessType.Read)]
        public SharePointOnlineSiteCollection GetSharePointOnlineSiteCollection(int itemId, int siteId)
        {
            return SharePointOnlineController.GetSiteCollection(itemId, siteId);
        }

        /// <summary>
        /// Asks for AddEditDelete access, and returns the controller's int result for the added
        /// collection.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        [MethodAccess("SpaceExchangeServer", "sharepoint_online_sitecollections", RoleAccessType.AddEditDelete)]
        public int AddSharePointOnlineSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            return SharePointOnlineController.AddSiteCollection(itemId, siteProps);
        }

        /// <summary>
        /// Asks for Delete access, a different level from add, and takes the whole siteProps object
        /// along with itemId.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        [MethodAccess("SpaceExchangeServer", "sharepoint_online_sitecollections", RoleAccessType.Delete)]
        public int RemoveSharePointOnlineSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            return SharePointOnlineController.RemoveSiteCollection(itemId, siteProps);
        }

        [WebGet]
        [OperationContract]
        [WebMethod]
        public SpoUser[] GetCompanyAdministrators(int itemId)
        {
            return SharePointOnlineController.GetCompanyAdministrators(itemId);
        }

        [WebGet]
        [OperationContract]
        [WebMethod]
        public int[] GetSharePointOnlineSupportedLanguages(int itemId)
        {
            return SharePointOnlineController.GetSupportedLanguages(itemId);
        }

        [WebGet]
        [OperationContract]
        [WebMethod]
        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(int itemId)
        {
            // Returns every site collection in one array rather than a page.
            return SharePointOnlineController.GetAllSharePointOnlineSiteCollections(itemId, true); //IncludeStorageUsage
        }

        [WebInvoke(Method = "PATCH")]
        [OperationContract]
        [WebMethod]
        public int SetSharePpointOnlineStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections)
        {
            // maxStorage and warningStorage are adjacent ints, so swapping them would compile.
            // applyToSiteCollections is forwarded so that the controller decides whether the
            // existing collections change too.
            return SharePointOnlineController.SetStorageSettings(itemId, maxStorage, warningStorage, applyToSiteCollections);
        }

        [WebGet]
        [OperationContract]
        [WebMethod]
        public SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpace(int itemId, out int errorCode)
        {
            // errorCode is an out parameter filled by the controller and sent back with the array,
            // so callers should read the two together.
            return SharePointOnlineController.GetSharePointSitesDiskSpace(itemId, out errorCode);
        }

        [WebInvoke(Method = "PATCH")]
        [OperationContract]
        [WebMethod]
        public void UpdateQuotas(int itemId, int siteCollectionId, int maxStorage, int warningStorage)
        {
           // Forwards to UpdateQuota, singular, and returns nothing.
           SharePointOnlineController.UpdateQuota(itemId, siteCollectionId, maxStorage, warningStorage);
        }

        [WebGet]
        [OperationContract]
        [WebMethod]
        public double GetAvailableUsage(int itemId)
        {
           // The figure comes back as a double straight from the controller, with no conversion
           // here.
           return SharePointOnlineController.GetAvailableUsage(itemId);
        }

        [WebGet]
        [OperationContract]
        [WebMethod]
        public double GetTenantStorageQuota(int itemId)
        {
            // Like GetAvailableUsage, this returns the controller's double unchanged.
            return SharePointOnlineController.GetTenantStorageQuota(itemId);
        }
    }
}
