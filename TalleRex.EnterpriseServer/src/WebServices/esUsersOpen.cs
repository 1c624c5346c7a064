/*
 * Exposes user operations under the CommonPolicy WSE policy instead of ServerPolicy: lookup by
 * e-mail and key, reading a user's settings, self-registration, invitation and clearing the
 * approval flag. Every call goes to the static UserController. Registration changes the incoming
 * user before passing it on, and lookup wraps its result in a UserInfo.
 */
using TalleRex.EnterpriseServer.Base;

using System.ServiceModel;
using System.ComponentModel;
using Microsoft.Web.Services3;
using System.Web.Services;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.Net.Security;
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Web;
using ServiceModel = System.ServiceModel;

namespace TalleRex.EnterpriseServer.WebServices
{
    [WebService(Namespace = "http://smbsaas/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
     [ServiceContract(Namespace = "http://smbsaas/TalleRex/enterpriseserver")]
	[ToolboxItem(false)]
	[PolicyAttribute("CommonPolicy")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]

	public class esUsersOpen : System.Web.Services.WebService
	{
        [WebMethod]
        [ServiceModel.OperationContract] [WebGet]
        public UserInfo GetUserByEmail(string email, string key)
        {
            // A null result is returned as null. Any other user is copied into a new UserInfo, so
            // the client always receives that type.
            var user = UserController.GetUserByEmail(email, key);
            if (user == null) return null;
            return new UserInfo(user);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public UserSettings GetUserSettings(int userId, string settingsName)
        {
            return UserController.GetUserSettings(userId, settingsName);
        }
        
        [WebMethod]
        [ServiceModel.OperationContract]
        [WebInvoke(Method = "POST") ]
        public int AddSelfCreatedUser(UserInfo user, bool sendLetter, string baseApproveUrl)
        {
            // Role, peer flag and status are overwritten whatever the caller sent, so a
            // self-created account always starts as a pending, non-peer reseller.
            user.Role = UserRole.Reseller;
            user.IsPeer = false;
            user.Status = UserStatus.Pending;
            // The null and true arguments are fixed for this path, while sendLetter and
            // baseApproveUrl are handed on as received. The int result is the controller's.
            return UserController.AddUser(user, sendLetter, null, true, baseApproveUrl);
        }


        [WebMethod]
        [ServiceModel.OperationContract] [WebGet]
        public void InviteUser(string inviteKey)
        {
            // The invite key is the only input, and the user it refers to is resolved by the
            // controller.
            UserController.InviteUser(inviteKey);
        }

        [WebMethod]
        [ServiceModel.OperationContract] [WebInvoke(Method = "DELETE") ]
        public void RemoveNeedApprovingForUser(int userId)
        {
            UserController.RemoveNeedApprovingForUser(userId);
        }
    }         
}
