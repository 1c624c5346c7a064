/*
 * Serves password records over ASMX and WCF in the same shape as the certificate service. It
 * offers a paged list with tag filters and a showDeleted switch, add, two update forms, delete,
 * enable, disable, history, log paging, value reads and an id lookup. Each method forwards its
 * arguments unchanged to PasswordsController, or to PasswordsLogController for the log, and
 * returns the result as is. The secret travels as a plain string argument named value and is read
 * back through the separate value methods. No state is held between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using Microsoft.Web.Services3;
using TalleRex.Core.Web.Security;
using TalleRex.EnterpriseServer.Base.Constants;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;


namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// Summary description for esPasswords
    /// </summary>
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [PolicyAttribute("ServerPolicy")]
    public class esPasswords : System.Web.Services.WebService
    {
        [WebGet]
        [WebMethod]
        [OperationContract]
        public PasswordsPaged GetPasswordsPaged(int userId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted)
        {            
            // The paging and filter arguments, including showDeleted, are passed straight through
            // with no range checks.
            return PasswordsController.GetPasswordsPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows, tagType, tagTypeId, showDeleted);
        }

        [WebInvoke(Method = "POST")]
        [OperationContract]
        [WebMethod]
        public int AddPassword(string description, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, string value)
        {
            // value is the secret itself and comes last. The int returned is the controller's
            // result for the new password.
            return PasswordsController.AddPassword(description, isPrivate, userId, tagTypes, linkedItemType, createdDate, updatedDate, createdBy, updatedBy, value);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeletePassword(int id)
        {
            // Mapped to HTTP DELETE for REST callers.
            PasswordsController.DeletePassword(id);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public void DisablePassword(int id)
        {
            // Reached by GET for REST callers, as EnablePassword is, and neither method returns
            // anything.
            PasswordsController.DisablePassword(id);
        }


        [WebMethod]
        [OperationContract]
        [WebGet]
        public void EnablePassword(int id)
        {
            PasswordsController.EnablePassword(id);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public Password GetPasswordById(int id)
        {
            return PasswordsController.GetPasswordById(id);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public PasswordHistory[] GetPasswordsHistory(int id)
        {
            // The whole history comes back as one array with no paging.
            return PasswordsController.GetPasswordsHistory(id);
        }


        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdatePassword(int passwordId,string description, bool isPrivate, int userId,DateTime createdDate, DateTime updatedDate, int updatedBy, string value)
        {
            // Several int arguments (passwordId, userId, updatedBy) sit in this list, so a swap
            // among them would compile. Keep the order matching the controller.
            PasswordsController.UpdatePassword(passwordId, description, isPrivate, userId, createdDate, updatedDate, updatedBy, value);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdatePasswordWithTags(int passwordId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, string value)
        {
            // Tag changes go through this form, which drops userId and the dates. value is
            // forwarded together with selectedTags.
            PasswordsController.UpdatePasswordWithTags(passwordId, description, isPrivate, selectedTags, updatedBy, value);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public PasswordsLogPaged GetPasswordsLogPaged(int noteId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {            
            // This is the only call routed to PasswordsLogController. Its key arrives under the
            // name noteId and goes first.
            return PasswordsLogController.GetPasswordsLogPaged(noteId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public string GetPasswordValueById(int id)
        {
            return PasswordsController.GetPasswordValueById(id);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public string GetPasswordValueByIdVersion(int id, string version)
        {            
            // version is forwarded as an unparsed string, so its format is set by the controller.
            return PasswordsController.GetPasswordValueByIdVersion(id, version);
        }

        [OperationContract]
        [WebMethod]
        [WebInvoke(Method = "PATCH")]
        public void SetRequiresAuthorization(List<int> ids, bool required)
        {
            // One required value is applied to all of the ids in a single controller call.
            PasswordsController.SetRequiresAuthorization(ids, required);
        }

        [WebMethod]
        [WebGet]
        [OperationContract]
        public int GetPasswordId(int itemId, int accountId, int customerId)
        {
            // Looks up an id from three int keys forwarded in order. Because they share a type,
            // the compiler would not catch two of them being swapped.
            return PasswordsController.GetPasswordId(itemId, accountId, customerId);
        }
    }
}
