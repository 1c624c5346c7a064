using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.CodeDom.Compiler;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.WebServices;
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer.WebServices
{
	[RoutePrefix("esUsers")]
	[ToolboxItem(false)]
	[DesignerCategory("")]
	[GeneratedCode("TalleRex", "2.0.0.2586")]
	[System.Diagnostics.DebuggerStepThrough()]
	[SecurityPolicy("ServerPolicy")]
	public class esUsersController : ApiController
	{
        private esUsers _service = new esUsers();

        [HttpGet]
        [Route("UserExists/{username}")]
        public bool UserExists(string username)
        {
            return _service.UserExists(username);
        }

        [Route("GetUserById/{userId}")]
        [HttpGet]
        public UserInfo GetUserById(int userId)
        {
            return _service.GetUserById(userId);
        }

        [Route("GetUserPeerById/{userId}")]
        [HttpGet]
        [MethodAccess("UserPeers", RoleAccessType.Read)]
        public UserInfo GetUserPeerById(int userId)
        {
            return _service.GetUserPeerById(userId);
        }

        [Route("GetCurrentLoggedPeer")]
        [HttpGet]
        public UserInfo GetCurrentLoggedPeer()
        {
            return _service.GetCurrentLoggedPeer();
        }

        [Route("GetUserByUsername/{username}")]
        [HttpGet]
        public UserInfo GetUserByUsername(string username)
        {
            return _service.GetUserByUsername(username);
        }

        [Route("GetUserByEmail")]
        [HttpPost]
        public UserInfo GetUserByEmail([FromBody] string email)
        {
            return _service.GetUserByEmail(email);
        }

        [Route("GetUsers/{ownerId}/{recursive}")]
        [HttpGet]
        public List<UserInfo> GetUsers(int ownerId, bool recursive)
        {
            return _service.GetUsers(ownerId, recursive);
        }

        [Route("GetUsersWithPeers/{ownerId}/{recursive}/{includePeers}")]
        [HttpGet]
        public List<UserInfo> GetUsersWithPeers(int ownerId, bool recursive, bool includePeers)
        {
            return _service.GetUsersWithPeers(ownerId, recursive, includePeers);
        }

        [Route("AddUserVLan/{userId}")]
        [HttpPost]
        public void AddUserVLan(int userId, [FromBody] UserVlan vLan)
        {
            _service.AddUserVLan(userId, vLan);
        }

        [Route("DeleteUserVLan/{userId}/{vLanId}")]
        [HttpDelete]
        public void DeleteUserVLan(int userId, ushort vLanId)
        {
            _service.DeleteUserVLan(userId, vLanId);
        }

        [Route("GetRawUsers/{ownerId}/{recursive}")]
        [HttpGet]
        public DataSet GetRawUsers(int ownerId, bool recursive)
        {
            return _service.GetRawUsers(ownerId, recursive);
        }

        [FromBody]
        public class GetUsersPagedArgs
        {
            public int userId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public int statusId;
            public int roleId;
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetUsersPaged")]
        [MethodAccess("UserCustomers", RoleAccessType.Read)]
        [HttpPost]
        public DataSet GetUsersPaged([FromBody] GetUsersPagedArgs body)
        {
            return _service.GetUsersPaged(body.userId, body.filterColumn, body.filterValue, body.statusId, body.roleId, body.sortColumn, body.startRow, body.maximumRows);
        }

        [FromBody]
        public class GetUsersPagedRecursiveArgs
        {
            public int userId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public int statusId;
            public int roleId;
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetUsersPagedRecursive")]
        [HttpPost]
        public DataSet GetUsersPagedRecursive([FromBody] GetUsersPagedRecursiveArgs body)
        {
            return _service.GetUsersPagedRecursive(body.userId, body.filterColumn, body.filterValue, body.statusId, body.roleId, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetUsersSummary/{userId}")]
        [HttpGet]
        public DataSet GetUsersSummary(int userId)
        {
            return _service.GetUsersSummary(userId);
        }

        [FromBody]
        public class GetUserDomainsPagedArgs
        {
            public int userId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetUserDomainsPaged")]
        [HttpPost]
        public DataSet GetUserDomainsPaged([FromBody] GetUserDomainsPagedArgs body)
        {
            return _service.GetUserDomainsPaged(body.userId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetRawUserPeers/{userId}")]
        [HttpGet]
        public DataSet GetRawUserPeers(int userId)
        {
            return _service.GetRawUserPeers(userId);
        }

        [Route("GetUserPeers/{userId}")]
        [HttpGet]
        public List<UserInfo> GetUserPeers(int userId)
        {
            return _service.GetUserPeers(userId);
        }

        [Route("GetUserPeerLocations/{userId}")]
        [HttpGet]
        public UserPeerLocationsInfo GetUserPeerLocations(int userId)
        {
            return _service.GetUserPeerLocations(userId);
        }

        [Route("GetUserParents/{userId}")]
        [HttpGet]
        public List<UserInfo> GetUserParents(int userId)
        {
            return _service.GetUserParents(userId);
        }

        [Route("GetResellers")]
        [HttpGet]
        public DataSet GetResellers()
        {
            return _service.GetResellers();
        }

        [FromBody]
        public class AddUserArgs
        {
            public UserInfo user;
            public bool sendLetter;
            public string password { get; set; }
        }

        [Route("AddUser")]
        [MethodAccess("UserCustomers", RoleAccessType.Write | RoleAccessType.Add)]
        [HttpPost]
        public int AddUser([FromBody] AddUserArgs body)
        {
            return _service.AddUser(body.user, body.sendLetter, body.password);
        }

        [Route("RemoveNeedApprovingForUser/{userId}")]
        [HttpDelete]
        public void RemoveNeedApprovingForUser(int userId)
        {
            _service.RemoveNeedApprovingForUser(userId);
        }

        [FromBody]
        public class AddPeerArgs
        {
            public UserInfo user;
            public bool sendLetter;
            public string password { get; set; }
        }

        [Route("AddPeer")]
        [MethodAccess("UserPeers", RoleAccessType.Write | RoleAccessType.Add)]
        [HttpPost]
        public int AddPeer([FromBody] AddPeerArgs body)
        {
            return _service.AddPeer(body.user, body.sendLetter, body.password);
        }

        [FromBody]
        public class AddUserPeerArgs
        {
            public UserInfo user;
            public bool sendLetter;
            public string password { get; set; }
            public string baseUrl { get; set; }

        }

        [Route("AddUserPeer")]
        [MethodAccess("UserPeers", RoleAccessType.Write | RoleAccessType.Add)]
        [HttpPost]
        public int AddUserPeer([FromBody] AddUserPeerArgs body)
        {
            return _service.AddUserPeer(body.user, body.sendLetter, body.password, body.baseUrl);
        }

        [FromBody]
        public class AddUserLiteralArgs
        {
            public int ownerId;
            public int roleId;
            public int statusId;
            public bool isPeer;
            public int peerRoleId;
            public string username { get; set; }
            public string password { get; set; }
            public string firstName { get; set; }
            public string lastName { get; set; }
            public string email { get; set; }
            public string secondaryEmail { get; set; }
            public string address { get; set; }
            public string city { get; set; }
            public string country { get; set; }
            public string state { get; set; }
            public string zip { get; set; }
            public string primaryPhone { get; set; }
            public string secondaryPhone { get; set; }
            public string fax { get; set; }
            public string instantMessenger { get; set; }
            public bool htmlMail;
            public string companyName { get; set; }
            public bool ecommerceEnabled;
            public bool sendLetter;
        }

        [Route("AddUserLiteral")]
        [HttpPost]
        public int AddUserLiteral([FromBody] AddUserLiteralArgs body)
        {
            return _service.AddUserLiteral(body.ownerId, body.roleId, body.statusId, body.isPeer, body.peerRoleId, body.username, body.password, body.firstName, body.lastName, body.email, body.secondaryEmail, body.address, body.city, body.country, body.state, body.zip, body.primaryPhone, body.secondaryPhone, body.fax, body.instantMessenger, body.htmlMail, body.companyName, body.ecommerceEnabled, body.sendLetter);
        }

        [Route("UpdateUserPeerTask/{taskId}")]
        [MethodAccess("UserPeers", RoleAccessType.Edit)]
        [HttpPatch]
        public int UpdateUserPeerTask(string taskId, [FromBody] UserInfo user)
        {
            return _service.UpdateUserPeerTask(taskId, user);
        }

        [Route("SetUserPeerLocations")]
        [MethodAccess("UserPeers", RoleAccessType.Edit)]
        [HttpPatch]
        public int SetUserPeerLocations([FromBody] UserPeerLocationsInfo info)
        {
            return _service.SetUserPeerLocations(info);
        }

        [Route("UpdateUserTask/{taskId}")]
        [MethodAccess("UserCustomers", RoleAccessType.Edit)]
        [HttpPatch]
        public int UpdateUserTask(string taskId, [FromBody] UserInfo user)
        {
            return _service.UpdateUserTask(taskId, user);
        }

        [Route("UpdateLoggedUserTask/{taskId}")]
        [HttpPatch]
        public int UpdateLoggedUserTask(string taskId, [FromBody] UserInfo user)
        {
            return _service.UpdateLoggedUserTask(taskId, user);
        }

        [Route("UpdateUserTaskAsynchronously/{taskId}")]
        [HttpPatch]
        public int UpdateUserTaskAsynchronously(string taskId, [FromBody] UserInfo user)
        {
            return _service.UpdateUserTaskAsynchronously(taskId, user);
        }

        [Route("UpdateUserAsync")]
        [HttpPatch]
        public int UpdateUserAsync([FromBody] UserInfo user)
        {
            return _service.UpdateUserAsync(user);
        }

        [Route("CleanUserTwoFactorToken/{userId}")]
        [HttpGet]
        public void CleanUserTwoFactorToken(int userId)
        {
            _service.CleanUserTwoFactorToken(userId);
        }

        [FromBody]
        public class UpdateUserLiteralAsyncArgs
        {
            public int userId;
            public int roleId;
            public int statusId;
            public bool isPeer;
            public int peerRoleId;
            public string firstName { get; set; }
            public string lastName { get; set; }
            public string email { get; set; }
            public string secondaryEmail { get; set; }
            public string address { get; set; }
            public string city { get; set; }
            public string country { get; set; }
            public string state { get; set; }
            public string zip { get; set; }
            public string primaryPhone { get; set; }
            public string secondaryPhone { get; set; }
            public string fax { get; set; }
            public string instantMessenger { get; set; }
            public bool htmlMail;
            public string companyName { get; set; }
            public bool ecommerceEnabled;
        }

        [Route("UpdateUserLiteralAsync")]
        [HttpPost]
        public int UpdateUserLiteralAsync([FromBody] UpdateUserLiteralAsyncArgs body)
        {
            return _service.UpdateUserLiteralAsync(body.userId, body.roleId, body.statusId, body.isPeer, body.peerRoleId, body.firstName, body.lastName, body.email, body.secondaryEmail, body.address, body.city, body.country, body.state, body.zip, body.primaryPhone, body.secondaryPhone, body.fax, body.instantMessenger, body.htmlMail, body.companyName, body.ecommerceEnabled);
        }

        [FromBody]
        public class DeleteUserArgs
        {
            public int userId;
            public int[] organizationIdsForLeaveO365Users { get; set; }
            public int[] organizationsIdsForRemovePartnerRelationship { get; set; }
        }

        [Route("DeleteUser")]
        [MethodAccess("UserCustomers", RoleAccessType.Delete)]
        [HttpPost]
        public int DeleteUser([FromBody] DeleteUserArgs body)
        {
            return _service.DeleteUser(body.userId, body.organizationIdsForLeaveO365Users, body.organizationsIdsForRemovePartnerRelationship);
        }

        [FromBody]
        public class DeleteUserPeerArgs
        {
            public int userId;
            public int[] organizationIdsForLeaveO365Users { get; set; }
            public int[] organizationsIdsForRemovePartnerRelationship { get; set; }
        }

        [Route("DeleteUserPeer")]
        [MethodAccess("UserPeers", RoleAccessType.Delete)]
        [HttpPost]
        public int DeleteUserPeer([FromBody] DeleteUserPeerArgs body)
        {
            return _service.DeleteUserPeer(body.userId, body.organizationIdsForLeaveO365Users, body.organizationsIdsForRemovePartnerRelationship);
        }

        [Route("DeleteUserAsync/{userId}")]
        [Obsolete]
        [MethodAccess("UserCustomers", RoleAccessType.Delete)]
        [HttpDelete]
        public int DeleteUserAsync(int userId, [FromBody] int[] organizationIdsForLeaveO365Users)
        {
            return _service.DeleteUserAsync(userId, organizationIdsForLeaveO365Users);
        }

        [Route("DeleteUserPeerAsync/{userId}")]
        [Obsolete]
        [MethodAccess("UserPeers", RoleAccessType.Delete)]
        [HttpDelete]
        public int DeleteUserPeerAsync(int userId, [FromBody] int[] organizationIdsForLeaveO365Users)
        {
            return _service.DeleteUserPeerAsync(userId, organizationIdsForLeaveO365Users);
        }

        [Route("ChangeUserPassword/{userId}")]
        [MethodAccess("UserCustomers", RoleAccessType.Edit)]
        [HttpPatch]
        public int ChangeUserPassword(int userId, [FromBody] string accessKey)
        {
            return _service.ChangeUserPassword(userId, accessKey);
        }

        [Route("ChangeLoggedUserPassword/{userId}")]
        [HttpPatch]
        public int ChangeLoggedUserPassword(int userId, [FromBody] string password)
        {
            return _service.ChangeLoggedUserPassword(userId, password);
        }

        [Route("ChangeUserPeerPassword/{userId}")]
        [MethodAccess("UserPeers", RoleAccessType.Edit)]
        [HttpPatch]
        public int ChangeUserPeerPassword(int userId, [FromBody] string password)
        {
            return _service.ChangeUserPeerPassword(userId, password);
        }

        [Route("ChangeUserStatus/{userId}/{status}")]
        [MethodAccess("UserCustomers", RoleAccessType.Edit)]
        [HttpPatch]
        public int ChangeUserStatus(int userId, UserStatus status)
        {
            return _service.ChangeUserStatus(userId, status);
        }

        [Route("GetSettingsFromOtherUser/{userId}/{settingsName}")]
        [HttpGet]
        public UserSettings GetSettingsFromOtherUser(int userId, string settingsName)
        {
            return _service.GetSettingsFromOtherUser(userId, settingsName);
        }

        [FromBody]
        public class SendTwoFactorCodeEmailArgs
        {
            public string userName { get; set; }
            public string code { get; set; }
            public string ip { get; set; }
        }

        [Route("SendTwoFactorCodeEmail")]
        [HttpPost]
        public void SendTwoFactorCodeEmail([FromBody] SendTwoFactorCodeEmailArgs body)
        {
            _service.SendTwoFactorCodeEmail(body.userName, body.code, body.ip);
        }

        [FromBody]
        public class SendTwoFactorCodeSmsArgs
        {
            public string userName { get; set; }
            public string code { get; set; }
            public string ip { get; set; }
        }

        [Route("SendTwoFactorCodeSms")]
        [HttpPost]
        public void SendTwoFactorCodeSms([FromBody] SendTwoFactorCodeSmsArgs body)
        {
            _service.SendTwoFactorCodeSms(body.userName, body.code, body.ip);
        }

        [Route("GetUserSettingsNotInherited/{isPeer}/{userId}/{settingsName}")]
        [HttpGet]
        public UserSettings GetUserSettingsNotInherited(bool isPeer, int userId, string settingsName)
        {
            return _service.GetUserSettingsNotInherited(isPeer, userId, settingsName);
        }

        [Route("GetUserSettings/{userId}/{settingsName}")]
        [HttpGet]
        public UserSettings GetUserSettings(int userId, string settingsName)
        {
            return _service.GetUserSettings(userId, settingsName);
        }

        [Route("UpdateUserSettings")]
        [MethodAccess("Home", "edit_settings", RoleAccessType.Edit)]
        [HttpPatch]
        public int UpdateUserSettings([FromBody] UserSettings settings)
        {
            return _service.UpdateUserSettings(settings);
        }

        [Route("UpdateUserAccountPolicySettings")]
        [MethodAccess("UserAccountPolicySettings", "edit_settings", RoleAccessType.Edit)]
        [HttpPatch]
        public int UpdateUserAccountPolicySettings([FromBody] UserSettings settings)
        {
            return _service.UpdateUserAccountPolicySettings(settings);
        }

        [Route("UpdateUserAccountMailTemplateSettings")]
        [MethodAccess("UserAccountMailTemplateSettings", "edit_settings", RoleAccessType.Edit)]
        [HttpPatch]
        public int UpdateUserAccountMailTemplateSettings([FromBody] UserSettings settings)
        {
            return _service.UpdateUserAccountMailTemplateSettings(settings);
        }

        [Route("UpdatePeerSettings")]
        [MethodAccess("UserPeers", RoleAccessType.Edit)]
        [HttpPatch]
        public int UpdatePeerSettings([FromBody] UserSettings settings)
        {
            return _service.UpdatePeerSettings(settings);
        }

        [Route("UpdateLoggedUserSettings")]
        [HttpPatch]
        public int UpdateLoggedUserSettings([FromBody] UserSettings settings)
        {
            return _service.UpdateLoggedUserSettings(settings);
        }

        [Route("GetPeerRoles/{userId}")]
        [HttpGet]
        public List<PeerRole> GetPeerRoles(int userId)
        {
            return _service.GetPeerRoles(userId);
        }

        [Route("GetPeerRoleModules/{peerRoleId}")]
        [HttpGet]
        public List<PeerRoleModule> GetPeerRoleModules(int peerRoleId)
        {
            return _service.GetPeerRoleModules(peerRoleId);
        }

        [Route("GetPeerRole/{id}")]
        [HttpGet]
        public PeerRole GetPeerRole(int id)
        {
            return _service.GetPeerRole(id);
        }

        [Route("GetPeerRoleUsers/{id}")]
        [HttpGet]
        public int GetPeerRoleUsers(int id)
        {
            return _service.GetPeerRoleUsers(id);
        }

        [Route("AddPeerRole")]
        [HttpPost]
        public int AddPeerRole([FromBody] PeerRole peerRole)
        {
            return _service.AddPeerRole(peerRole);
        }

        [Route("UpdatePeerRole")]
        [HttpPatch]
        public int UpdatePeerRole([FromBody] PeerRole peerRole)
        {
            return _service.UpdatePeerRole(peerRole);
        }

        [Route("DeletePeerRole/{id}")]
        [HttpDelete]
        public int DeletePeerRole(int id)
        {
            return _service.DeletePeerRole(id);
        }

        [Route("AddPeerRoleModule")]
        [HttpPost]
        public int AddPeerRoleModule([FromBody] PeerRoleModule peerRoleModule)
        {
            return _service.AddPeerRoleModule(peerRoleModule);
        }

        [Route("ClearPeerRoleModules/{peerRoleId}")]
        [HttpGet]
        public int ClearPeerRoleModules(int peerRoleId)
        {
            return _service.ClearPeerRoleModules(peerRoleId);
        }

        [FromBody]
        public class GetPeerRoleAccessArgs
        {
            public string page { get; set; }
            public string control { get; set; }
        }

        [Route("GetPeerRoleAccess")]
        [HttpPost]
        public int GetPeerRoleAccess([FromBody] GetPeerRoleAccessArgs body)
        {
            return _service.GetPeerRoleAccess(body.page, body.control);
        }

        [Route("GetDaysAfterWhichNotify/{userId}")]
        [HttpGet]
        public int GetDaysAfterWhichNotify(int userId)
        {
            return _service.GetDaysAfterWhichNotify(userId);
        }

        [FromBody]
        public class AddPeerInvitationArgs
        {
            public int userId;
            public string inviteCode { get; set; }
            public DateTime createdCode;
            public DateTime expiredCode;
        }

        [Route("AddPeerInvitation")]
        [HttpPost]
        public int AddPeerInvitation([FromBody] AddPeerInvitationArgs body)
        {
            return _service.AddPeerInvitation(body.userId, body.inviteCode, body.createdCode, body.expiredCode);
        }

        [Route("UpdatePeerInvitation")]
        [HttpPatch]
        public int UpdatePeerInvitation([FromBody] TalleRex.EnterpriseServer.Base.Users.PeerInvitation updatedPeerInvitation)
        {
            return _service.UpdatePeerInvitation(updatedPeerInvitation);
        }

        [Route("DeletePeerInvitation/{userId}")]
        [HttpDelete]
        public int DeletePeerInvitation(int userId)
        {
            return _service.DeletePeerInvitation(userId);
        }

        [Route("DeleteUserInvitation/{userId}")]
        [HttpDelete]
        public int DeleteUserInvitation(int userId)
        {
            return _service.DeleteUserInvitation(userId);
        }

        [FromBody]
        public class GetPeersInvitationsPagedArgs
        {
            public int userId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetPeersInvitationsPaged")]
        [HttpPost]
        public TalleRex.EnterpriseServer.Base.Users.PeerInvitationsPaged GetPeersInvitationsPaged([FromBody] GetPeersInvitationsPagedArgs body)
        {
            return _service.GetPeersInvitationsPaged(body.userId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [FromBody]
        public class GetUsersForApprovingPagedArgs
        {
            public int userId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetUsersForApprovingPaged")]
        [HttpPost]
        public TalleRex.EnterpriseServer.Base.Users.UserForApprovingPaged GetUsersForApprovingPaged([FromBody] GetUsersForApprovingPagedArgs body)
        {
            return _service.GetUsersForApprovingPaged(body.userId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("UpdatePeerInvitationCreatedCode/{userId}")]
        [HttpPatch]
        public void UpdatePeerInvitationCreatedCode(int userId, [FromBody] string baseUrl)
        {
            _service.UpdatePeerInvitationCreatedCode(userId, baseUrl);
        }

        [Route("CanReinvitePeer/{peerId}")]
        [HttpGet]
        public bool CanReinvitePeer(int peerId)
        {
            return _service.CanReinvitePeer(peerId);
        }

        [Route("ReinvitePeer/{userId}")]
        [HttpPost]
        public void ReinvitePeer(int userId, [FromBody] string baseUrl)
        {
            _service.ReinvitePeer(userId, baseUrl);
        }

        [Route("ReInviteUser/{userId}/{selfCreatedUser}")]
        [HttpPost]
        public void ReInviteUser(int userId, [FromBody] string baseUrl, bool selfCreatedUser)
        {
            _service.ReInviteUser(userId, baseUrl, selfCreatedUser);
        }

        [Route("RejectUser/{userId}")]
        [HttpPost]
        public void RejectUser(int userId, [FromBody] string reason)
        {
            _service.RejectUser(userId, reason);
        }

        [Route("GetMailTemplate/{userId}/{name}")]
        [HttpGet]
        public TalleRex.EnterpriseServer.MailTemplate.MailTemplateItem GetMailTemplate(int userId, string name)
        {
            return _service.GetMailTemplate(userId, name);
        }

        [Route("GetDefaultMailTemplate/{userId}/{name}")]
        [HttpGet]
        public TalleRex.EnterpriseServer.MailTemplate.MailTemplateItem GetDefaultMailTemplate(int userId, string name)
        {
            return _service.GetDefaultMailTemplate(userId, name);
        }

        [Route("SetMailTemplate/{userId}")]
        [MethodAccess("UserAccountMailTemplateSettings", "edit", RoleAccessType.Edit)]
        [HttpPatch]
        public int SetMailTemplate(int userId, [FromBody] TalleRex.EnterpriseServer.MailTemplate.MailTemplateItem template)
        {
            return _service.SetMailTemplate(userId, template);
        }

        [Route("GetPeerExpirationPasswordDate/{peerId}")]
        [HttpGet]
        public DateTime? GetPeerExpirationPasswordDate(int peerId)
        {
            return _service.GetPeerExpirationPasswordDate(peerId);
        }

        [FromBody]
        public class SendPeerResetNotificationArgs
        {
            public int peerId;
            public string reason { get; set; }
            public string contactTo { get; set; }
            public bool sendAsEmail;
            public string baseUrl { get; set; }
        }

        [Route("SendPeerResetNotification")]
        [HttpPost]
        public TalleRex.Providers.Common.ResultObject SendPeerResetNotification([FromBody] SendPeerResetNotificationArgs body)
        {
            return _service.SendPeerResetNotification(body.peerId, body.reason, body.contactTo, body.sendAsEmail, body.baseUrl);
        }

        [Route("GetExternalLoginIdentity/{type}/{userId}")]
        [HttpGet]
        public string GetExternalLoginIdentity(ExternalLoginType type, int userId)
        {
            return _service.GetExternalLoginIdentity(type, userId);
        }

        [Route("AssociateExternalLogin/{type}/{userId}")]
        [HttpPost]
        public void AssociateExternalLogin(ExternalLoginType type, int userId, [FromBody] string identity)
        {
            _service.AssociateExternalLogin(type, userId, identity);
        }

        [Route("DissociateExternalLogin/{type}/{userId}")]
        [HttpGet]
        public void DissociateExternalLogin(ExternalLoginType type, int userId)
        {
            _service.DissociateExternalLogin(type, userId);
        }
    }
}
