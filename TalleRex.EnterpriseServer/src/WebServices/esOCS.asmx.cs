/*
 * Exposes hosted OCS user management as a web service that is published both as SOAP web methods
 * and as WCF operations with REST verbs, which is why ASP.NET compatibility mode is required. Each
 * method forwards its arguments to the matching static method on OCSController and returns that
 * result, so the class holds no state of its own. Every method declares an access level on the
 * "ocs_users" entry of "SpaceExchangeServer" through MethodAccess. Reads declare Read, the
 * settings change declares Write, and create and delete declare AddEditDelete.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web.Services;
using TalleRex.Core.Web.Security;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// The namespace ends with a slash, unlike the other services, so its SOAP messages are
    /// qualified differently.
    /// </summary>
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver/")]
    [WebServiceBinding(ConformsTo = System.Web.Services.WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.ServiceModel.ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver/")]
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Required)]
    [Microsoft.Web.Services3.Policy("ServerPolicy")]
    public class esOCS : System.Web.Services.WebService
    {
        /// <summary>
        /// Creating a user declares AddEditDelete access and is exposed over POST.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        [MethodAccess("SpaceExchangeServer", "ocs_users", RoleAccessType.AddEditDelete)]
        public OCSUserResult CreateOCSUser(int itemId, int accountId)
        {
            // The controller's result object is passed back unchanged.
            return OCSController.CreateOCSUser(itemId, accountId);
        }

        /// <summary>
        /// Deleting a user requires AddEditDelete access, the same as creating one.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        [MethodAccess("SpaceExchangeServer", "ocs_users", RoleAccessType.AddEditDelete)]
        public ResultObject DeleteOCSUser(int itemId, string instanceId)
        {
            // Deletion identifies the user by an instance id string, not by the account id that
            // creation takes.
            return OCSController.DeleteOCSUser(itemId, instanceId);
        }

        /// <summary>
        /// The paged list and the count require Read access, like reading a single user.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        [MethodAccess("SpaceExchangeServer", "ocs_users", RoleAccessType.Read)]
        public OCSUsersPagedResult GetOCSUsersPaged(int itemId, string sortColumn, string sortDirection, 
            string name, string email, int startRow, int maximumRows)
        {
            // The web method name differs from the controller method it calls. The filters and
            // paging bounds are passed through as given.
            return OCSController.GetOCSUsers(itemId, sortColumn, sortDirection, name, email, startRow, maximumRows);
        }

        /// <summary>
        /// Takes the same name and email filters as the paged list, but no sort or paging
        /// arguments.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        [MethodAccess("SpaceExchangeServer", "ocs_users", RoleAccessType.Read)]
        public IntResult GetOCSUserCount(int itemId, string name, string email)
        {
            // Unlike GetOCSUsersPaged, this result comes back wrapped in an IntResult.
            return OCSController.GetOCSUsersCount(itemId, name, email);
        }

        /// <summary>
        /// Returns the OCSUser itself rather than a ResultObject wrapper, so this call carries no
        /// result status.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        [MethodAccess("SpaceExchangeServer", "ocs_users", RoleAccessType.Read)]
        public OCSUser GetUserGeneralSettings(int itemId, string instanceId)
        {
            return OCSController.GetUserGeneralSettings(itemId, instanceId);
        }

        /// <summary>
        /// Changing a user's settings requires Write access, while reading them requires Read.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [MethodAccess("SpaceExchangeServer", "ocs_users", RoleAccessType.Write)]
        public void SetUserGeneralSettings(
            int itemId,
            string instanceId,
            bool enabledForFederation,
            bool enabledForPublicIMConnectivity,
            bool archiveInternalCommunications,
            bool archiveFederatedCommunications,
            bool enabledForEnhancedPresence
        )
        {
            // All five flags are bool, so swapping two of them would still compile and would set
            // the wrong option. This method returns nothing to its caller.
            OCSController.SetUserGeneralSettings(
                itemId,
                instanceId,
                enabledForFederation,
                enabledForPublicIMConnectivity,
                archiveInternalCommunications,
                archiveFederatedCommunications,
                enabledForEnhancedPresence
            );
        }
    }
}
