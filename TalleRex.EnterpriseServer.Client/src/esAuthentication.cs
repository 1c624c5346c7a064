using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.CompilerServices;


using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[TalleRex.Core.Web.SecurityPolicyAttribute("CommonPolicy")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.ComponentModel.ToolboxItem(false)]
	[System.Web.Services.WebServiceBindingAttribute(Name = "esAuthenticationSoap", Namespace = "http://elvilio/TalleRex/enterpriseserver")]
	public class esAuthentication : TalleRex.Core.Web.ServiceProxy, IesAuthenticationContract
	{
		public esAuthentication()
		{
			this.Url = "http://localhost/esAuthentication.asmx";
			this.Configure((IServiceProxyConfiguration)null);

		}

		public esAuthentication(IServiceProxyConfiguration config)
		{
			this.Url = "http://localhost/esAuthentication.asmx";
			this.Configure(config);

		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AuthenticateUser", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int AuthenticateUser(string username, string password, string ip)
		{
			object[] results = this.Invoke("AuthenticateUser", new object[] {
						username,
						password,
						ip});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBrandingPolicy", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public UserSettings GetBrandingPolicy()
		{
			object[] results = this.Invoke("GetBrandingPolicy", new object[0]);
			return ((UserSettings)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExternalLoginSettings", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public UserSettings GetExternalLoginSettings(TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginDest dest)
		{
			object[] results = this.Invoke("GetExternalLoginSettings", new object[] {
						dest});
			return ((UserSettings)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UserLoginError", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void UserLoginError(string message)
		{
			this.Invoke("UserLoginError", new object[] {
						message});
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetUserInfoByExternalIdentity", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public UserInfo GetUserInfoByExternalIdentity(ExternalLoginType type, string identity)
		{
			object[] results = this.Invoke("GetUserInfoByExternalIdentity", new object[] {
						type,
						identity});
			return ((UserInfo)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetLogotypeImageData", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string GetLogotypeImageData()
		{
			object[] results = this.Invoke("GetLogotypeImageData", new object[0]);
			return ((string)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AuthenticateUserTwoFactor", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int AuthenticateUserTwoFactor(string username, string password, string ip, bool twoFactorWasCorrect)
		{
			object[] results = this.Invoke("AuthenticateUserTwoFactor", new object[] {
						username,
						password,
						ip,
						twoFactorWasCorrect});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AuthenticateUserWithInviteCode", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public TalleRex.EnterpriseServer.Base.Users.UserAuth AuthenticateUserWithInviteCode(string ip, string inviteCode)
		{
			object[] results = this.Invoke("AuthenticateUserWithInviteCode", new object[] {
						ip,
						inviteCode});
			return ((TalleRex.EnterpriseServer.Base.Users.UserAuth)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetUserByUsernamePassword", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public UserInfo GetUserByUsernamePassword(string username, string password, string ip)
		{
			object[] results = this.Invoke("GetUserByUsernamePassword", new object[] {
						username,
						password,
						ip});
			return ((UserInfo)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ChangeUserPasswordByUsername", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ChangeUserPasswordByUsername(string username, string oldPassword, string newPassword, string ip)
		{
			object[] results = this.Invoke("ChangeUserPasswordByUsername", new object[] {
						username,
						oldPassword,
						newPassword,
						ip});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsFirstInstall", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool IsFirstInstall(string ip)
		{
			object[] results = this.Invoke("IsFirstInstall", new object[] {
						ip});
			return ((bool)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetControlPolicy", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public UserSettings GetControlPolicy(int userId)
		{
			object[] results = this.Invoke("GetControlPolicy", new object[] {
						userId});
			return ((UserSettings)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ChangeUserFirstUsernameAndPassword", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ChangeUserFirstUsernameAndPassword(int userId, string username, string password, string ip)
		{
			object[] results = this.Invoke("ChangeUserFirstUsernameAndPassword", new object[] {
						userId,
						username,
						password,
						ip});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSystemSetupMode", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool GetSystemSetupMode()
		{
			object[] results = this.Invoke("GetSystemSetupMode", new object[0]);
			return ((bool)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetupControlPanelAccounts", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int SetupControlPanelAccounts(string passwordA, string passwordB, string ip)
		{
			object[] results = this.Invoke("SetupControlPanelAccounts", new object[] {
						passwordA,
						passwordB,
						ip});
			return ((int)(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SendLoginFailEmailNotification", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void SendLoginFailEmailNotification(string login, string ip)
		{
			this.Invoke("SendLoginFailEmailNotification", new object[] {
						login,
						ip});
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SendLoginSuccessEmailNotification", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void SendLoginSuccessEmailNotification(string login, string ip)
		{
			this.Invoke("SendLoginSuccessEmailNotification", new object[] {
						login,
						ip});
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SendManyUsernamesLoginFailEmailNotification", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip)
		{
			this.Invoke("SendManyUsernamesLoginFailEmailNotification", new object[] {
						loginNames,
						ip});
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRecaptchaSettings", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public RecaptchaSettings GetRecaptchaSettings()
		{
			object[] results = this.Invoke("GetRecaptchaSettings", new object[0]);
			return ((RecaptchaSettings)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SendPeerTwoFactorCodeEmail", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void SendPeerTwoFactorCodeEmail(string username, string password, string code, string ip)
		{
			this.Invoke("SendPeerTwoFactorCodeEmail", new object[] {
						username,
						password,
						code,
						ip});
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SendPeerTwoFactorCodeSms", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void SendPeerTwoFactorCodeSms(string username, string password, string code, string ip)
		{
			this.Invoke("SendPeerTwoFactorCodeSms", new object[] {
						username,
						password,
						code,
						ip});
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetTwoFactorToken", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void SetTwoFactorToken(string username, string password, string ip, string twoFactorToken)
		{
			this.Invoke("SetTwoFactorToken", new object[] {
						username,
						password,
						ip,
						twoFactorToken});
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ValidTwoFactorToken", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool ValidTwoFactorToken(string username, string password, string ip, string twoFactorToken)
		{
			object[] results = this.Invoke("ValidTwoFactorToken", new object[] {
						username,
						password,
						ip,
						twoFactorToken});
			return ((bool)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSessionLimit", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetSessionLimit(int userId)
		{
			object[] results = this.Invoke("GetSessionLimit", new object[] {
						userId});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetTwoFactorRequiredProvider", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string GetTwoFactorRequiredProvider(int userId)
		{
			object[] results = this.Invoke("GetTwoFactorRequiredProvider", new object[] {
						userId});
			return ((string)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRestoreTypes", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public UserRestoreType[] GetRestoreTypes(string username, string ip)
		{
			object[] results = this.Invoke("GetRestoreTypes", new object[] {
						username,
						ip});
			return ((UserRestoreType[])(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SendPasswordReminder", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int SendPasswordReminder(string username, string ip, UserRestoreTypes type)
		{
			object[] results = this.Invoke("SendPasswordReminder", new object[] {
						username,
						ip,
						type});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/VerifyRestoreCode", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int VerifyRestoreCode(string username, string code, string ip)
		{
			object[] results = this.Invoke("VerifyRestoreCode", new object[] {
						username,
						code,
						ip});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPasswordPolicy", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string GetPasswordPolicy(string username, string code, string ip)
		{
			object[] results = this.Invoke("GetPasswordPolicy", new object[] {
						username,
						code,
						ip});
			return ((string)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPasswordPolicyForPeer", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string GetPasswordPolicyForPeer(string username, string ip)
		{
			object[] results = this.Invoke("GetPasswordPolicyForPeer", new object[] {
						username,
						ip});
			return ((string)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPasswordPolicyForUser", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string GetPasswordPolicyForUser(string username, string ip)
		{
			object[] results = this.Invoke("GetPasswordPolicyForUser", new object[] {
						username,
						ip});
			return ((string)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RestorePasswordChange", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int RestorePasswordChange(string username, string code, string newPassword, string ip)
		{
			object[] results = this.Invoke("RestorePasswordChange", new object[] {
						username,
						code,
						newPassword,
						ip});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ChangePeerPassword", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ChangePeerPassword(string username, string newPassword, string ip)
		{
			object[] results = this.Invoke("ChangePeerPassword", new object[] {
						username,
						newPassword,
						ip});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ChangeUserPassword", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ChangeUserPassword(string username, string newPassword, string ip)
		{
			object[] results = this.Invoke("ChangeUserPassword", new object[] {
						username,
						newPassword,
						ip});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPeerInvitationByUserId", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public TalleRex.EnterpriseServer.Base.Users.PeerInvitation GetPeerInvitationByUserId(int userId)
		{
			object[] results = this.Invoke("GetPeerInvitationByUserId", new object[] {
						userId});
			return ((TalleRex.EnterpriseServer.Base.Users.PeerInvitation)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetUserInvitationByUserId", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public TalleRex.EnterpriseServer.Base.Users.UserInvitation GetUserInvitationByUserId(int userId)
		{
			object[] results = this.Invoke("GetUserInvitationByUserId", new object[] {
						userId});
			return ((TalleRex.EnterpriseServer.Base.Users.UserInvitation)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetUserIdByUsername", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetUserIdByUsername(string username, string ip)
		{
			object[] results = this.Invoke("GetUserIdByUsername", new object[] {
						username,
						ip});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/PeerInvitationIsExpired", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool PeerInvitationIsExpired(int userId)
		{
			object[] results = this.Invoke("PeerInvitationIsExpired", new object[] {
						userId});
			return ((bool)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ChangePeerPasswordAfterReset", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ChangePeerPasswordAfterReset(string username, string newPassword, string ip)
		{
			object[] results = this.Invoke("ChangePeerPasswordAfterReset", new object[] {
						username,
						newPassword,
						ip});
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AreTablesCreated", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool AreTablesCreated()
		{
			object[] results = this.Invoke("AreTablesCreated", new object[0]);
			return ((bool)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsExternalLoginMfaEnabled", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool IsExternalLoginMfaEnabled(int userId)
		{
			object[] results = this.Invoke("IsExternalLoginMfaEnabled", new object[] {
						userId});
			return ((bool)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RestoreMasterKeyWithPassword", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool RestoreMasterKeyWithPassword(string password)
		{
			object[] results = this.Invoke("RestoreMasterKeyWithPassword", new object[] {
						password});
			return ((bool)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> AuthenticateUserAsync(string username, string password, string ip)
		{
			object[] results = await this.InvokeTaskAsync("AuthenticateUser", new object[] {
						username,
						password,
						ip});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<UserSettings> GetBrandingPolicyAsync()
		{
			object[] results = await this.InvokeTaskAsync("GetBrandingPolicy", new object[0]);
			return ((UserSettings)(results[0]));
		}

		public async System.Threading.Tasks.Task<UserSettings> GetExternalLoginSettingsAsync(TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginDest dest)
		{
			object[] results = await this.InvokeTaskAsync("GetExternalLoginSettings", new object[] {
						dest});
			return ((UserSettings)(results[0]));
		}

		public async System.Threading.Tasks.Task UserLoginErrorAsync(string message)
		{
			object[] results = await this.InvokeTaskAsync("UserLoginError", new object[] {
						message});
		}

		public async System.Threading.Tasks.Task<UserInfo> GetUserInfoByExternalIdentityAsync(ExternalLoginType type, string identity)
		{
			object[] results = await this.InvokeTaskAsync("GetUserInfoByExternalIdentity", new object[] {
						type,
						identity});
			return ((UserInfo)(results[0]));
		}

		public async System.Threading.Tasks.Task<string> GetLogotypeImageDataAsync()
		{
			object[] results = await this.InvokeTaskAsync("GetLogotypeImageData", new object[0]);
			return ((string)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> AuthenticateUserTwoFactorAsync(string username, string password, string ip, bool twoFactorWasCorrect)
		{
			object[] results = await this.InvokeTaskAsync("AuthenticateUserTwoFactor", new object[] {
						username,
						password,
						ip,
						twoFactorWasCorrect});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Users.UserAuth> AuthenticateUserWithInviteCodeAsync(string ip, string inviteCode)
		{
			object[] results = await this.InvokeTaskAsync("AuthenticateUserWithInviteCode", new object[] {
						ip,
						inviteCode});
			return ((TalleRex.EnterpriseServer.Base.Users.UserAuth)(results[0]));
		}

		public async System.Threading.Tasks.Task<UserInfo> GetUserByUsernamePasswordAsync(string username, string password, string ip)
		{
			object[] results = await this.InvokeTaskAsync("GetUserByUsernamePassword", new object[] {
						username,
						password,
						ip});
			return ((UserInfo)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> ChangeUserPasswordByUsernameAsync(string username, string oldPassword, string newPassword, string ip)
		{
			object[] results = await this.InvokeTaskAsync("ChangeUserPasswordByUsername", new object[] {
						username,
						oldPassword,
						newPassword,
						ip});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<bool> IsFirstInstallAsync(string ip)
		{
			object[] results = await this.InvokeTaskAsync("IsFirstInstall", new object[] {
						ip});
			return ((bool)(results[0]));
		}

		public async System.Threading.Tasks.Task<UserSettings> GetControlPolicyAsync(int userId)
		{
			object[] results = await this.InvokeTaskAsync("GetControlPolicy", new object[] {
						userId});
			return ((UserSettings)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> ChangeUserFirstUsernameAndPasswordAsync(int userId, string username, string password, string ip)
		{
			object[] results = await this.InvokeTaskAsync("ChangeUserFirstUsernameAndPassword", new object[] {
						userId,
						username,
						password,
						ip});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<bool> GetSystemSetupModeAsync()
		{
			object[] results = await this.InvokeTaskAsync("GetSystemSetupMode", new object[0]);
			return ((bool)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> SetupControlPanelAccountsAsync(string passwordA, string passwordB, string ip)
		{
			object[] results = await this.InvokeTaskAsync("SetupControlPanelAccounts", new object[] {
						passwordA,
						passwordB,
						ip});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task SendLoginFailEmailNotificationAsync(string login, string ip)
		{
			object[] results = await this.InvokeTaskAsync("SendLoginFailEmailNotification", new object[] {
						login,
						ip});
		}

		public async System.Threading.Tasks.Task SendLoginSuccessEmailNotificationAsync(string login, string ip)
		{
			object[] results = await this.InvokeTaskAsync("SendLoginSuccessEmailNotification", new object[] {
						login,
						ip});
		}

		public async System.Threading.Tasks.Task SendManyUsernamesLoginFailEmailNotificationAsync(string[] loginNames, string ip)
		{
			object[] results = await this.InvokeTaskAsync("SendManyUsernamesLoginFailEmailNotification", new object[] {
						loginNames,
						ip});
		}

		public async System.Threading.Tasks.Task<RecaptchaSettings> GetRecaptchaSettingsAsync()
		{
			object[] results = await this.InvokeTaskAsync("GetRecaptchaSettings", new object[0]);
			return ((RecaptchaSettings)(results[0]));
		}

		public async System.Threading.Tasks.Task SendPeerTwoFactorCodeEmailAsync(string username, string password, string code, string ip)
		{
			object[] results = await this.InvokeTaskAsync("SendPeerTwoFactorCodeEmail", new object[] {
						username,
						password,
						code,
						ip});
		}

		public async System.Threading.Tasks.Task SendPeerTwoFactorCodeSmsAsync(string username, string password, string code, string ip)
		{
			object[] results = await this.InvokeTaskAsync("SendPeerTwoFactorCodeSms", new object[] {
						username,
						password,
						code,
						ip});
		}

		public async System.Threading.Tasks.Task SetTwoFactorTokenAsync(string username, string password, string ip, string twoFactorToken)
		{
			object[] results = await this.InvokeTaskAsync("SetTwoFactorToken", new object[] {
						username,
						password,
						ip,
						twoFactorToken});
		}

		public async System.Threading.Tasks.Task<bool> ValidTwoFactorTokenAsync(string username, string password, string ip, string twoFactorToken)
		{
			object[] results = await this.InvokeTaskAsync("ValidTwoFactorToken", new object[] {
						username,
						password,
						ip,
						twoFactorToken});
			return ((bool)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> GetSessionLimitAsync(int userId)
		{
			object[] results = await this.InvokeTaskAsync("GetSessionLimit", new object[] {
						userId});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<string> GetTwoFactorRequiredProviderAsync(int userId)
		{
			object[] results = await this.InvokeTaskAsync("GetTwoFactorRequiredProvider", new object[] {
						userId});
			return ((string)(results[0]));
		}

		public async System.Threading.Tasks.Task<UserRestoreType[]> GetRestoreTypesAsync(string username, string ip)
		{
			object[] results = await this.InvokeTaskAsync("GetRestoreTypes", new object[] {
						username,
						ip});
			return ((UserRestoreType[])(results[0]));
		}

		public async System.Threading.Tasks.Task<int> SendPasswordReminderAsync(string username, string ip, UserRestoreTypes type)
		{
			object[] results = await this.InvokeTaskAsync("SendPasswordReminder", new object[] {
						username,
						ip,
						type});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> VerifyRestoreCodeAsync(string username, string code, string ip)
		{
			object[] results = await this.InvokeTaskAsync("VerifyRestoreCode", new object[] {
						username,
						code,
						ip});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<string> GetPasswordPolicyAsync(string username, string code, string ip)
		{
			object[] results = await this.InvokeTaskAsync("GetPasswordPolicy", new object[] {
						username,
						code,
						ip});
			return ((string)(results[0]));
		}

		public async System.Threading.Tasks.Task<string> GetPasswordPolicyForPeerAsync(string username, string ip)
		{
			object[] results = await this.InvokeTaskAsync("GetPasswordPolicyForPeer", new object[] {
						username,
						ip});
			return ((string)(results[0]));
		}

		public async System.Threading.Tasks.Task<string> GetPasswordPolicyForUserAsync(string username, string ip)
		{
			object[] results = await this.InvokeTaskAsync("GetPasswordPolicyForUser", new object[] {
						username,
						ip});
			return ((string)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> RestorePasswordChangeAsync(string username, string code, string newPassword, string ip)
		{
			object[] results = await this.InvokeTaskAsync("RestorePasswordChange", new object[] {
						username,
						code,
						newPassword,
						ip});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> ChangePeerPasswordAsync(string username, string newPassword, string ip)
		{
			object[] results = await this.InvokeTaskAsync("ChangePeerPassword", new object[] {
						username,
						newPassword,
						ip});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> ChangeUserPasswordAsync(string username, string newPassword, string ip)
		{
			object[] results = await this.InvokeTaskAsync("ChangeUserPassword", new object[] {
						username,
						newPassword,
						ip});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Users.PeerInvitation> GetPeerInvitationByUserIdAsync(int userId)
		{
			object[] results = await this.InvokeTaskAsync("GetPeerInvitationByUserId", new object[] {
						userId});
			return ((TalleRex.EnterpriseServer.Base.Users.PeerInvitation)(results[0]));
		}

		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Users.UserInvitation> GetUserInvitationByUserIdAsync(int userId)
		{
			object[] results = await this.InvokeTaskAsync("GetUserInvitationByUserId", new object[] {
						userId});
			return ((TalleRex.EnterpriseServer.Base.Users.UserInvitation)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> GetUserIdByUsernameAsync(string username, string ip)
		{
			object[] results = await this.InvokeTaskAsync("GetUserIdByUsername", new object[] {
						username,
						ip});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<bool> PeerInvitationIsExpiredAsync(int userId)
		{
			object[] results = await this.InvokeTaskAsync("PeerInvitationIsExpired", new object[] {
						userId});
			return ((bool)(results[0]));
		}

		public async System.Threading.Tasks.Task<int> ChangePeerPasswordAfterResetAsync(string username, string newPassword, string ip)
		{
			object[] results = await this.InvokeTaskAsync("ChangePeerPasswordAfterReset", new object[] {
						username,
						newPassword,
						ip});
			return ((int)(results[0]));
		}

		public async System.Threading.Tasks.Task<bool> AreTablesCreatedAsync()
		{
			object[] results = await this.InvokeTaskAsync("AreTablesCreated", new object[0]);
			return ((bool)(results[0]));
		}

		public async System.Threading.Tasks.Task<bool> IsExternalLoginMfaEnabledAsync(int userId)
		{
			object[] results = await this.InvokeTaskAsync("IsExternalLoginMfaEnabled", new object[] {
						userId});
			return ((bool)(results[0]));
		}

		public async System.Threading.Tasks.Task<bool> RestoreMasterKeyWithPasswordAsync(string password)
		{
			object[] results = await this.InvokeTaskAsync("RestoreMasterKeyWithPassword", new object[] {
						password});
			return ((bool)(results[0]));
		}
	}
}
