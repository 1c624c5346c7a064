/*
 * Exposes organization management as one web service: organization settings, organizations and
 * their domains, users and deleted users with their archives, security groups, support service
 * levels, locations, email signatures, directory import and ACL checks. Its methods carry both
 * ASMX WebMethod and WCF OperationContract attributes, so each is callable as a SOAP call and as a
 * REST call whose HTTP verb comes from its WebGet or WebInvoke attribute. Most methods pass their
 * arguments to the static OrganizationController, sometimes adding fixed flags, and return its
 * result or let its exception reach the caller. The class declares no fields, so calls share no
 * state here and need no set order. Permissions are declared per method with MethodAccess
 * attributes, and a few server-level methods also check for an active admin in their own body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using System.Web.Services;
using Microsoft.Web.Services3;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.Providers.Common;
using TalleRex.Providers.OS;
using TalleRex.Providers.ResultObjects;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.HostedSolution.ACL;

namespace TalleRex.EnterpriseServer.WebServices
{
	/// <summary>
	/// Summary description for esOrganizations
	/// </summary>
	[ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
	[PolicyAttribute("ServerPolicy")]
	[ToolboxItem(false)]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
	public class esOrganizations : System.Web.Services.WebService
	{

		#region Organization AccessTokens

		/// <summary>
		/// Forwards all three arguments to the controller. When a caller omits userSamAccountName
		/// it arrives as null, and the controller decides how a null account affects the in-use
		/// check.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool CheckPhoneNumberIsInUse(int itemId, string phoneNumber, string userSamAccountName = null)
		{
			return OrganizationController.CheckPhoneNumberIsInUse(itemId, phoneNumber, userSamAccountName);
		}

		/// <summary>
		/// Deletes a token by its Guid, always passing AccessTokenTypes.Passwordreset as the type.
		/// No other token type can be named through this endpoint.
		/// </summary>
		[WebInvoke(Method = "DELETE")]
		[OperationContract]
		[WebMethod]
		public void DeletePasswordresetAccessToken(Guid accessToken)
		{
			OrganizationController.DeleteAccessToken(accessToken, AccessTokenTypes.Passwordreset);
		}

		/// <summary>
		/// Unlike the get and delete token calls around it, this passes no token type to the
		/// controller, only the Guid and the response text.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void SetAccessTokenResponse(Guid accessToken, string response)
		{
			OrganizationController.SetAccessTokenResponse(accessToken, response);
		}

		/// <summary>
		/// Reads a token with the type fixed to Passwordreset, like DeletePasswordresetAccessToken.
		/// Whatever the controller returns for an unknown Guid is handed back unchanged.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public AccessToken GetPasswordresetAccessToken(Guid token)
		{
			return OrganizationController.GetAccessToken(token, AccessTokenTypes.Passwordreset);
		}

		#endregion

		#region Organization Settings
		/// <summary>
		/// Organization-wide general settings update, exposed as PATCH. It has no MethodAccess
		/// attribute, unlike the O365 and password settings updates below.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void UpdateOrganizationGeneralSettings(int itemId, OrganizationGeneralSettings settings)
		{
			OrganizationController.UpdateOrganizationGeneralSettings(itemId, settings);
		}

		/// <summary>
		/// Read counterpart of UpdateOrganizationGeneralSettings for the same itemId.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationGeneralSettings GetOrganizationGeneralSettings(int itemId)
		{
			return OrganizationController.GetOrganizationGeneralSettings(itemId);
		}

		/// <summary>
		/// MethodAccess requires Edit access to the organization_settings_o365_settings permission
		/// in the SpaceExchangeServer area. The requirement is declared on the method, not checked
		/// in its body.
		/// </summary>
		[WebMethod]
		[MethodAccess("SpaceExchangeServer", "organization_settings_o365_settings", RoleAccessType.Edit)]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void UpdateOrganizationO365Settings(int itemId, OrganizationO365Settings settings)
		{
			OrganizationController.UpdateOrganizationO365Settings(itemId, settings);
		}

		/// <summary>
		/// Read counterpart of UpdateOrganizationO365Settings. It carries no MethodAccess
		/// attribute.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationO365Settings GetOrganizationO365Settings(int itemId)
		{
			return OrganizationController.GetOrganizationO365Settings(itemId);
		}

		/// <summary>
		/// Same declared-permission pattern as the O365 update, keyed to
		/// organization_settings_password_settings with Edit access.
		/// </summary>
		[WebMethod]
		[MethodAccess("SpaceExchangeServer", "organization_settings_password_settings", RoleAccessType.Edit)]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void UpdateOrganizationPasswordSettings(int itemId, OrganizationPasswordSettings settings)
		{
			OrganizationController.UpdateOrganizationPasswordSettings(itemId, settings);
		}

		/// <summary>
		/// Signature settings update for one organization. Unlike the O365 and password updates, no
		/// MethodAccess attribute is declared.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void UpdateOrganizationEmailSignatureSettings(int itemId, EmailSignatureSettings settings)
		{
			OrganizationController.UpdateOrganizationEmailSignatureSettings(itemId, settings);
		}

		/// <summary>
		/// Takes no organization id. The WebDav settings come from the controller as a system-level
		/// SystemSettings object.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public SystemSettings GetWebDavSystemSettings()
		{
			return OrganizationController.GetWebDavSystemSettings();
		}

		/// <summary>
		/// Exposed with WebGet but calls the controller's repair routine, so a plain GET request
		/// runs it. It takes no organization id and returns the controller's string array
		/// unchanged.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public string[] RepairOrganizationsPasswordSettings()
		{
			return OrganizationController.RepairOrganizationsPasswordSettings();
		}

		/// <summary>
		/// Read counterpart of UpdateOrganizationPasswordSettings.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationPasswordSettings GetOrganizationPasswordSettings(int itemId)
		{
			return OrganizationController.GetOrganizationPasswordSettings(itemId);
		}

		/// <summary>
		/// Read counterpart of UpdateOrganizationEmailSignatureSettings.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public EmailSignatureSettings GetOrganizationEmailSignatureSettings(int itemId)
		{
			return OrganizationController.GetOrganizationEmailSignatureSettings(itemId);
		}
		#endregion

		/// <summary>
		/// Check that orgId already exists
		/// </summary>
		/// <param name="orgId"></param>
		/// <returns></returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool CheckOrgIdExists(string orgId)
		{
			// The web method's name differs from the controller method it calls,
			// OrganizationIdentifierExists. orgId is passed unchanged, including null or empty
			// values.
			return OrganizationController.OrganizationIdentifierExists(orgId);
		}

		/// <summary>
		/// Declares Create access on the organizations permission. The int result is returned
		/// exactly as the controller produces it, so its meaning (new id or result code) is set
		/// there.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		[MethodAccess("SpaceExchangeServer", "organizations", RoleAccessType.Create)]
		public int CreateOrganization(int packageId, string organizationID, string organizationName, string domainName)
		{
			return OrganizationController.CreateOrganization(packageId, organizationID, organizationName, domainName);
		}

		/// <summary>
		/// Returns paged organization list
		/// </summary>
		/// <param name="packageId">The package id.</param>
		/// <param name="recursive">if set to <c>true</c> [recursive].</param>
		/// <param name="filterColumn">The filter column.</param>
		/// <param name="filterValue">The filter value.</param>
		/// <param name="sortColumn">The sort column.</param>
		/// <param name="startRow">The start row.</param>
		/// <param name="maximumRows">The maximum rows.</param>
		/// <returns></returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public DataSet GetRawOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue,
			string sortColumn, int startRow, int maximumRows)
		{
			// Returns the controller's DataSet as is. Paging and filter values, including a zero
			// or negative startRow or maximumRows, are not checked here.
			return OrganizationController.GetRawOrganizationsPaged(packageId, recursive,
				filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		/// <summary>
		/// Returns a list for one package. The recursive flag is passed through unchanged for the
		/// controller to apply.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<Organization> GetOrganizations(int packageId, bool recursive)
		{
			return OrganizationController.GetOrganizations(packageId, recursive);
		}

		/// <summary>
		/// Takes no parameters. The set of organizations returned is decided entirely by the
		/// controller.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<Organization> GetOrganizationsDevices()
		{
			return OrganizationController.GetOrganizationsDevices();
		}

		/// <summary>
		/// Looks up cloud-folder organizations for one user id, passed unchanged.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<Organization> GetCloudFoldersOrganizationsByUserId(int userId)
		{
			return OrganizationController.GetCloudFoldersOrganizationsByUserId(userId);
		}

		/// <summary>
		/// Uses POST, so the list of UserInfo travels in the request body rather than the query
		/// string used by the single-id variant above.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public List<Organization> GetCloudFoldersOrganizationsByUsers(List<UserInfo> users)
		{
			return OrganizationController.GetCloudFoldersOrganizationsByUsers(users);
		}

		/// <summary>
		/// Looks up by the string identifier, unlike GetOrganization, which takes the int item id.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public Organization GetOrganizationById(string organizationId)
		{
			return OrganizationController.GetOrganizationById(organizationId);
		}

		/// <summary>
		/// Returns the letter text as a string. All three flags are forwarded unchanged to the
		/// controller.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public string GetOrganizationUserSummuryLetter(int itemId, int accountId, bool pmm, bool emailMode, bool signup)
		{
			return OrganizationController.GetOrganizationUserSummuryLetter(itemId, accountId, pmm, emailMode, signup);
		}

		/// <summary>
		/// Although named like the Get method above, it calls SendSummaryLetter. It takes only
		/// signup of the three flags, and adds the to and cc recipients. It is exposed with WebGet
		/// even though it sends.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public int SendOrganizationUserSummuryLetter(int itemId, int accountId, bool signup, string to, string cc)
		{
			return OrganizationController.SendSummaryLetter(itemId, accountId, signup, to, cc);
		}

		/// <summary>
		/// Declares Delete access on organizations. leaveUsersInO365 is forwarded, and the
		/// controller's third argument is always false from this endpoint.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceExchangeServer", "organizations", RoleAccessType.Delete)]
		public int DeleteOrganization(int itemId, bool leaveUsersInO365)
		{
			return OrganizationController.DeleteOrganization(itemId, leaveUsersInO365, false);
		}

		/// <summary>
		/// Passes a fixed false as the second argument, so callers of this endpoint cannot choose
		/// that option.
		/// </summary>
		[WebMethod]
		[WebGet]
		[OperationContract]
		public OrganizationStatistics GetOrganizationStatistics(int itemId)
		{
			return OrganizationController.GetOrganizationStatistics(itemId, false);
		}

		/// <summary>
		/// Same fixed false second argument as GetOrganizationStatistics, but routed to the
		/// by-organization controller method.
		/// </summary>
		[WebMethod]
		[WebGet]
		[OperationContract]
		public OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId)
		{
			return OrganizationController.GetOrganizationStatisticsByOrganization(itemId, false);
		}

		/// <summary>
		/// Looks up by int item id, the key most other methods here call itemId.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public Organization GetOrganization(int itemId)
		{
			return OrganizationController.GetOrganization(itemId);
		}

		/// <summary>
		/// Resolves an account id inside organization itemId from a UPN string, which is passed
		/// unchanged.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public int GetAccountIdByUserPrincipalName(int itemId, string userPrincipalName)
		{
			return OrganizationController.GetAccountIdByUserPrincipalName(itemId, userPrincipalName);
		}

		/// <summary>
		/// Takes both the new and the current default id, so the caller must already know which
		/// organization is the default. Declares Edit access on organizations.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceExchangeServer", "organizations", RoleAccessType.Edit)]
		public void SetDefaultOrganization(int newDefaultOrganizationId, int currentDefaultOrganizationId)
		{
			OrganizationController.SetDefaultOrganization(newDefaultOrganizationId, currentDefaultOrganizationId);
		}

		/// <summary>
		/// Gets exchange account general settings with extra data
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="accountId">Account id</param>
		/// <returns>Returns GetUserGeneralSettingsWithExtraData</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationUser GetUserGeneralSettingsWithExtraData(int itemId, int accountId)
		{
			// Always passes true as the third argument. That is the only difference from
			// GetUserGeneralSettings, which calls a different controller method with two
			// arguments.
			return OrganizationController.GetUserGeneralSettingsWithExtraData(itemId, accountId, true);
		}

		/// <summary>
		/// When omitted, finalStep defaults to true and phoneTo to null. Both are forwarded with
		/// reason to the controller.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public ResultObject SendResetUserPasswordLinkSms(int itemId, int accountId, string reason, bool finalStep = true, string phoneTo = null)
		{
			return OrganizationController.SendResetUserPasswordLinkSms(itemId, accountId, reason, finalStep, phoneTo);
		}

		/// <summary>
		/// Sends the pincode for an existing token. phoneTo is optional and null when omitted.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public ResultObject SendResetUserPasswordPincodeSms(Guid token, string phoneTo = null)
		{
			return OrganizationController.SendResetUserPasswordPincodeSms(token, phoneTo);
		}

		/// <summary>
		/// Email counterpart of SendResetUserPasswordPincodeSms. mailTo is likewise null when
		/// omitted.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public ResultObject SendResetUserPasswordPincodeEmail(Guid token, string mailTo = null)
		{
			return OrganizationController.SendResetUserPasswordPincodeEmail(token, mailTo);
		}

		/// <summary>
		/// Unlike the reset-link SMS call, phoneTo here has no default and must be supplied.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public ResultObject SendUserPasswordRequestSms(int itemId, int accountId, string reason, string phoneTo)
		{
			return OrganizationController.SendUserPasswordRequestSms(itemId, accountId, reason, phoneTo);
		}

		/// <summary>
		/// Returns nothing, so the caller gets no result from the send other than an exception
		/// thrown by the controller.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public void SendUserPasswordRequestEmail(int itemId, int accountId, string reason, string mailTo, bool finalStep)
		{
			OrganizationController.SendUserPasswordRequestEmail(itemId, accountId, reason, mailTo, finalStep);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public void SendLoginFailEmailNotification(string login, string ip)
		{
			// Creates and starts a Task that calls the controller. The web method returns as soon
			// as the task is started and never waits for or observes it, so an exception inside
			// the notification does not reach this caller.
			var task = new Task(() => OrganizationController.SendLoginFailEmailNotification(login, ip));
			task.Start();
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public void SendLoginSuccessEmailNotification(string login, string ip)
		{
			// Same start-and-return pattern as SendLoginFailEmailNotification, using the success
			// notification instead.
			var task = new Task(() => OrganizationController.SendLoginSuccessEmailNotification(login, ip));
			task.Start();
		}

		/// <summary>
		/// Two guards apply: the declared MethodAccess for Servers with Read access, and an
		/// explicit active-admin check in the body.
		/// </summary>
		[WebMethod]
		[MethodAccess("Servers", RoleAccessType.Read)]
		[OperationContract]
		[WebGet]
		public Organization[] GetOrganizationsByServiceId(int serviceId)
		{
			// CheckAccount returns a negative value when the current account is not an active
			// admin. In that case a plain Exception is thrown before any controller call is made.
			if (SecurityContext.CheckAccount(DemandAccount.IsActiveAdmin) < 0)
				throw new Exception("Only Admins are allowed.");

			// The controller's result is converted with ToArray, so the contract returns an array
			// rather than a list.
			return OrganizationController.GetOrganizationsByServiceId(serviceId).ToArray();
		}

		/// <summary>
		/// check that hosting space has accounts which requires manager role user
		/// and a service does not have manager role user.
		/// </summary>
		/// <param name="serviceId">Service Id</param>
		/// <returns>bool</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool CheckRequiredManager(int serviceId)
		{
			// The service id is forwarded unchanged; the controller performs the whole check.
			return OrganizationController.CheckRequiredManager(serviceId);
		}

		/// <summary>
		/// Adds the organization domain.
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="domainName">Name of the domain.</param>
		/// <returns></returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public int AddOrganizationDomain(int itemId, string domainName)
		{
			// POST endpoint. The int result comes straight from the controller.
			return OrganizationController.AddOrganizationDomain(itemId, domainName);
		}

		/// <summary>
		/// Changes the type of the organization domain.
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="domainId">The domain id.</param>
		/// <param name="newDomainType">New type of the domain.</param>
		/// <returns></returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public int ChangeOrganizationDomainType(int itemId, int domainId, ExchangeAcceptedDomainType newDomainType)
		{
			// Exposed with WebGet even though it changes the domain's type. The new type is passed
			// as the ExchangeAcceptedDomainType enum.
			return OrganizationController.ChangeOrganizationDomainType(itemId, domainId, newDomainType);
		}

		/// <summary>
		/// Gets a list of domains
		/// </summary>
		/// <param name="itemId">Space item id</param>
		/// <returns>Returns a list of domains</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<OrganizationDomainName> GetOrganizationDomains(int itemId)
		{
			// Always passes true as the second argument, so callers cannot turn that controller
			// option off from here.
			return OrganizationController.GetOrganizationDomains(itemId, true);
		}

		/// <summary>
		/// Returns a domain dy domain id
		/// </summary>
		/// <param name="itemId">space id</param>
		/// <param name="domainId">domain id</param>
		/// <returns>Returns a domain</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationDomainName GetOrganizationDomain(int itemId, int domainId)
		{
			// Needs both the organization and the domain id. A domain id from another organization
			// is passed through unchanged for the controller to resolve.
			return OrganizationController.GetOrganizationDomain(itemId, domainId);
		}

		/// <summary>
		/// Deletes domain
		/// </summary>
		/// <param name="itemId">space id</param>
		/// <param name="domainId">domain id</param>
		/// <returns>int result</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		public int DeleteOrganizationDomain(int itemId, int domainId)
		{
			// DELETE endpoint. The int result code is returned as the controller produces it.
			return OrganizationController.DeleteOrganizationDomain(itemId, domainId);
		}

		/// <summary>
		/// Sets default domain
		/// </summary>
		/// <param name="itemId">space id</param>
		/// <param name="domainId">domain id</param>
		/// <returns>int result</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public int SetOrganizationDefaultDomain(int itemId, int domainId)
		{
			// PATCH endpoint, so only the default marker changes. The result code is passed back
			// unchanged.
			return OrganizationController.SetOrganizationDefaultDomain(itemId, domainId);
		}

		/// <summary>
		/// Gets a dataset of objexts by domain
		/// </summary>
		/// <param name="itemId">space id</param>
		/// <param name="domainName">domain name</param>
		/// <returns>Dataset of objecs</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public DataSet GetOrganizationObjectsByDomain(int itemId, string domainName)
		{
			// Takes the domain by name rather than by id, and returns a raw DataSet.
			return OrganizationController.GetOrganizationObjectsByDomain(itemId, domainName);
		}

		/// <summary>
		/// Checks if anybody uses this domain
		/// </summary>
		/// <param name="itemId">space id</param>
		/// <param name="domainId">domain id</param>
		/// <returns>Result - true/false</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool CheckDomainUsedByHostedOrganization(int itemId, int domainId)
		{
			// Takes the domain by id. The bool answer is returned unchanged.
			return OrganizationController.CheckDomainUsedByHostedOrganization(itemId, domainId);
		}

		/// <summary>
		/// Declares Create access on users. It forwards most parameters, but the argument order
		/// differs from the method's own: alternateEmail moves to the end and a fixed true is
		/// inserted after subscriberNumber.
		/// </summary>
		[WebMethod]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Create)]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public int CreateUser(int itemId, string displayName, string name, string domain, string password,
			string alternateEmail, string subscriberNumber, bool sendNotification, string to, bool isO365Account, string twoFactorProvider,
			bool? screenConnectAllowed, int? deviceProfileOverride)
		{
			// Receives the controller's out value, which is not used or returned. Callers only get
			// the int result.
			string password2;
			return OrganizationController.CreateUser(itemId, displayName, name, domain, password,
				subscriberNumber, true, sendNotification, to, out password2, isO365Account, twoFactorProvider,
				screenConnectAllowed, deviceProfileOverride, alternateEmail);
		}

		/// <summary>
		/// Note the argument order: accountId comes before itemId here, unlike most methods in this
		/// class.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public void RenewPasswordForUser(int accountId, int itemId)
		{
			OrganizationController.RenewPasswordForUser(accountId, itemId);
		}

		/// <summary>
		/// Identifies the user by UPN rather than account id. The password is forwarded as given.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void SetUserPasswordAutorenewed(int itemId, string upn, string password)
		{
			OrganizationController.SetUserPasswordAutorenewed(itemId, upn, password);
		}

		/// <summary>
		/// Exposed with WebGet. All seven values, including the destination item id and the new
		/// password, are forwarded unchanged.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public int MoveUserAnotherOrganization(int oldItemId, int destinationItemID, int accountId, string displayName, string accountName, string domainName, string password)
		{
			return OrganizationController.MoveUserAnotherOrganization(oldItemId, destinationItemID, accountId, displayName, accountName, domainName, password);
		}

		/// <summary>
		/// Import the exchenge user from existing deployment
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="accountName">Name of the account.</param>
		/// <param name="name">The name.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="password">The password.</param>
		/// <param name="subscriberNumber"></param>
		/// <returns></returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public int ImportUser(int itemId, string accountName, string displayName, string name, string domain, string password, string subscriberNumber)
		{
			// Exposed with WebGet. Its parameter list includes displayName before name, matching
			// the controller call.
			return OrganizationController.ImportUser(itemId, accountName, displayName, name, domain, password, subscriberNumber);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationDeletedUsersPaged GetOrganizationDeletedUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
													int startRow, int maximumRows)
		{
			// Paging and filter values go to the controller unchanged. This method adds no fixed
			// flags.
			return OrganizationController.GetOrganizationDeletedUsersPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationDeletedUser GetOrganizationDeletedUser(int itemId, int accountId)
		{
			// Fetches one deleted user by organization and account id.
			return OrganizationController.GetOrganizationDeletedUser(itemId, accountId);
		}

		/// <summary>
		/// Gets organization users
		/// </summary>
		/// <param name="itemId">Space organization id</param>
		/// <param name="filterValue">Filter value</param>
		/// <param name="sortColumn">Sort column</param>
		/// <param name="startRow">Start row</param>
		/// <param name="maximumRows">Maximum rows</param>
		/// <returns>Returns organization users</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public OrganizationUsersPaged GetOrganizationUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
													int startRow, int maximumRows, int organizationLocationId, int userStatus,
													string[] organizationUsers, string userStatusParam)
		{
			// This and the next two methods call the same controller method and differ only in
			// fixed arguments. Here both flags are false, and userStatus, organizationUsers and
			// userStatusParam come from the caller.
			return OrganizationController.GetOrganizationUsersPaged(itemId, filterColumn, filterValue, sortColumn,
				startRow, maximumRows, organizationLocationId, false, false, userStatus,
				organizationUsers, userStatusParam);
		}

		/// <summary>
		/// POST because organizationUsers is an array carried in the request body.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public OrganizationUsersPaged GetOrganizationUsersPagedWithOneDriveInfo(int itemId, string filterColumn, string filterValue, string sortColumn,
																					int startRow, int maximumRows, int organizationLocationId, int userStatus,
																					string[] organizationUsers)
		{
			// First fixed flag is true and second false. userStatusParam is always an empty
			// string, so callers of this endpoint cannot set it.
			return OrganizationController.GetOrganizationUsersPaged(itemId, filterColumn, filterValue, sortColumn,
				startRow, maximumRows, organizationLocationId, true, false, userStatus, organizationUsers, "");
		}

		/// <summary>
		/// Gets users with measured storage value and items number retrospectively in dictionary
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="filterValue"></param>
		/// <param name="sortColumn"></param>
		/// <param name="startRow"></param>
		/// <param name="maximumRows"></param>
		/// <returns></returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationUsersPaged GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumber(int itemId, string filterColumn, string filterValue, string sortColumn,
									int startRow, int maximumRows, int organizationLocationId)
		{
			// Both fixed flags are true, userStatus is 0, organizationUsers is null and
			// userStatusParam is empty. With no array to send, this variant uses GET.
			return OrganizationController.GetOrganizationUsersPaged(itemId, filterColumn, filterValue, sortColumn,
				startRow, maximumRows, organizationLocationId, true, true, 0, null, "");
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public byte[] GetUsersListFile(int itemId)
		{
			// Returns the file content as a byte array.
			return OrganizationController.GetUsersListFile(itemId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public void GenerateUsersListReport(int itemID, int packageID, string directory, string file)
		{
			// Exposed with WebGet. The directory and file names are forwarded unchanged together
			// with both ids.
			OrganizationController.GenerateUsersListReport(itemID, packageID, directory, file);
		}

		/// <summary>
		/// Gets organization user general settings
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="accountId">Account id</param>
		/// <returns>Returns organization user</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Read)]
		public OrganizationUser GetUserGeneralSettings(int itemId, int accountId)
		{
			// Declares Read access on users. The organization user object is returned unchanged.
			return OrganizationController.GetUserGeneralSettings(itemId, accountId);
		}

		/// <summary>
		/// Sets organization user general settings
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="accountId">ExchangeAccount id</param>
		/// <param name="displayName">Display name</param>
		/// <param name="password">Password</param>
		/// <param name="alternateEmail">Alternate email</param>
		/// <param name="hideAddressBook">Hide address book</param>
		/// <param name="disabled">Is account disabled</param>
		/// <param name="locked">Is account locked</param>
		/// <param name="excludeFromIUReport">Exclude from InactiveInActive report</param>
		/// <param name="firstName">First name</param>
		/// <param name="initials">Initials</param>
		/// <param name="lastName">Last name</param>
		/// <param name="address">Address</param>
		/// <param name="city">City</param>
		/// <param name="state">State</param>
		/// <param name="zip">Zip</param>
		/// <param name="country">Country</param>
		/// <param name="jobTitle">Job title</param>
		/// <param name="company">Company</param>
		/// <param name="department">Department</param>
		/// <param name="office">Office</param>
		/// <param name="managerAccountName">Manager account name</param>
		/// <param name="businessPhone">Business phone</param>
		/// <param name="fax">Fax</param>
		/// <param name="homePhone">Home phone</param>
		/// <param name="mobilePhone">Mobile phone</param>
		/// <param name="pager">Pager</param>
		/// <param name="webPage">Web page</param>
		/// <param name="notes">Notes</param>
		/// <param name="externalEmail">External email</param>
		/// <param name="subscriberNumber">Subscriber number</param>
		/// <param name="levelId">Service level id</param>
		/// <param name="isVIP">Is organization user considered to be VIP</param>
		/// <param name="userMustChangePassword">User has to change his/her password after next log in</param>
		/// <param name="passwordNeverExpires">Account's password never expires</param>
		/// <param name="organizationLocationId">Organization location id</param>
		/// <returns>Result code</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Edit)]
		public int SetUserGeneralSettings(int itemId, int accountId, string displayName, string password, string alternateEmail,
			bool hideAddressBook, bool disabled, bool locked, bool excludeFromIUReport, string firstName, string initials, string lastName,
			string address, string city, string state, string zip, string country, string jobTitle, string company,
			string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone,
			string mobilePhone, string pager, string webPage, string notes, string externalEmail,
			string subscriberNumber, int levelId, bool isVIP, bool userMustChangePassword, bool passwordNeverExpires,
			int organizationLocationId, string twoFactorProvider, bool excludeFromMaichimpSync,
			bool? screenConnectAllowed, int? deviceProfileOverride, bool autoRenewPassword,
			bool savePasswordToVault, bool excludeFromUsersWithoutManagerReport)
		{
			// Every web method parameter is handed to the controller and no fixed values are
			// added. A new parameter must be added to both signatures.
			return OrganizationController.SetUserGeneralSettings(
				itemId, accountId, displayName, alternateEmail, password, hideAddressBook, disabled,
				locked, excludeFromIUReport, firstName, initials, lastName, address, city, state, zip, country, jobTitle, company,
				department, office, managerAccountName, businessPhone, fax, homePhone, mobilePhone, pager, webPage, notes,
				externalEmail, subscriberNumber, levelId, isVIP, userMustChangePassword, passwordNeverExpires,
				organizationLocationId, twoFactorProvider, excludeFromMaichimpSync, screenConnectAllowed, deviceProfileOverride,
				autoRenewPassword, savePasswordToVault, excludeFromUsersWithoutManagerReport);
		}

		/// <summary>
		/// This and AddOrUpdateOrganizationUserStringProperty call the same controller method name.
		/// The C# overload picked depends on the value's type, here a nullable DateTime.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public void AddOrUpdateOrganizationUserDateProperty(int accountId, UserProperty property, DateTime? value)
		{
			OrganizationController.AddOrUpdateOrganizationUserProperty(accountId, property, value);
		}

		/// <summary>
		/// String overload of the same controller call. Which controller overload runs is decided
		/// at compile time by the string argument.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public void AddOrUpdateOrganizationUserStringProperty(int accountId, UserProperty property, string value)
		{
			OrganizationController.AddOrUpdateOrganizationUserProperty(accountId, property, value);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public DateTime? GetOrganizationUserDateProperty(int accountId, UserProperty property)
		{
			return null;
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public string GetOrganizationUserStringProperty(int accountId, UserProperty property)
		{
			return null;
		}

		/// <summary>
		/// Takes no account id. The controller receives only the organization, the new office and
		/// the old office value. Declares Edit access on users.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Edit)]
		public void SetUsersOffice(int itemId, string office, string oldOffice)
		{
			OrganizationController.SetUsersOffice(itemId, office, oldOffice);
		}

		/// <summary>
		/// Set service level for user
		/// </summary>
		/// <param name="itemId">Space item id</param>
		/// <param name="accountId">Account id</param>
		/// <param name="levelId">Service level id</param>
		/// <returns>Result code</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Edit)]
		public int SetUserServiceLevel(int itemId, int accountId, int levelId)
		{
			// Declares Edit access on users and forwards all three ids.
			return OrganizationController.SetUserServiceLevel(itemId, accountId, levelId);
		}

		/// <summary>
		/// Unlike the user edits around it, there is no MethodAccess attribute. The InheritUPN
		/// value is forwarded as given.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public int SetUserPrincipalName(int itemId, int accountId, string userPrincipalName, InheritUPN inherit)
		{
			return OrganizationController.SetUserPrincipalName(itemId, accountId, userPrincipalName, inherit);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Edit)]
		public int SetUserPassword(int itemId, int accountId, string password)
		{
			// Always passes true as the fourth argument. Declares Edit access on users.
			return OrganizationController.SetUserPassword(itemId, accountId, password, true);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<OrganizationUser> SearchAccounts(int itemId, string filterColumn, string filterValue, string sortColumn,
													bool includeMailboxes)
		{
			// Returns a list of organization users. includeMailboxes is passed through unchanged.
			return OrganizationController.SearchAccounts(itemId, filterColumn, filterValue, sortColumn, includeMailboxes);
		}

		/// <summary>
		/// Takes the whole DeleteUserTaskExecuteDataModel in the request body. Declares Edit access
		/// on the deleted_users permission.
		/// </summary>
		[WebMethod]
		[MethodAccess("SpaceExchangeServer", "deleted_users", RoleAccessType.Edit)]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public int SetDeletedUser(DeleteUserTaskExecuteDataModel data)
		{
			return OrganizationController.SetDeletedUser(data);
		}

		/// <summary>
		/// Returns one slice of an archive file. offset is a long, so it can address positions
		/// beyond the int range, while each chunk's length is an int.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public byte[] GetArchiveFileBinaryChunkById(int packageId, int itemId, int deleteAccountId, int archiveId, long offset, int length)
		{
			return OrganizationController.GetArchiveFileBinaryChunkById(packageId, itemId, deleteAccountId, archiveId, offset, length);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		public void DeleteMailboxArchive(int packageId, int itemId, int deleteAccountId, int archiveId)
		{
			// The web name says mailbox archive, but it calls RemoveExchangeAccountArchive with
			// the same four ids.
			OrganizationController.RemoveExchangeAccountArchive(packageId, itemId, deleteAccountId, archiveId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public SystemFile GetMailboxArchiveFileInfo(int packageId, int itemId, int deleteAccountId, int archiveId)
		{
			// Uses the same four ids as the chunk and delete calls, returning the archive's
			// SystemFile description.
			return OrganizationController.GetMailboxArchiveFileInfo(packageId, itemId, deleteAccountId, archiveId);
		}

		/// <summary>
		/// Deletes exchange user and all mailboxes
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="accountId">Account id</param>
		/// <returns>Result code</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Delete)]
		public int DeleteUser(int itemId, int accountId, bool leaveUserInO365, bool deleteFromRemoteAd)
		{
			// Declares Delete access on users. Both bool flags are forwarded unchanged.
			return OrganizationController.DeleteUser(itemId, accountId, leaveUserInO365, deleteFromRemoteAd);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public PasswordPolicyResult GetPasswordPolicy(int itemId)
		{
			// Returns the password policy result for one organization.
			return OrganizationController.GetPasswordPolicy(itemId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public void SendResetUserPasswordEmail(int itemId, int accountId, string reason, string mailTo, bool finalStep)
		{
			// Email counterpart of the reset-link SMS call. Here mailTo and finalStep have no
			// defaults.
			OrganizationController.SendResetUserPasswordEmail(itemId, accountId, reason, mailTo, finalStep);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public void SendNewO365UserEmail(int itemId, int accountId, bool showPasswordResetLink)
		{
			// The flag choosing whether a reset link is shown is forwarded as given.
			OrganizationController.SendNewO365UserEmail(itemId, accountId, showPasswordResetLink);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public AccessToken CreatePasswordResetAccessToken(int itemId, int accountId)
		{
			// Always passes string.Empty as the third argument, so callers cannot supply that
			// value here.
			return OrganizationController.CreatePasswordResetAccessToken(itemId, accountId, string.Empty);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public int SetUserCountry(int itemId, int accountId, string country)
		{
			// PATCH of a single user field. The country string is forwarded unchanged.
			return OrganizationController.SetUserCountry(itemId, accountId, country);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public void AddAccountPasswordResetState(PasswordResetState passwordResetState)
		{
			// This method, RemoveAccountPasswordResetState and IsExistsAccountPasswordResetState
			// work on the same reset state. This one adds a full PasswordResetState from the
			// request body.
			OrganizationController.AddAccountPasswordResetState(passwordResetState);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		public void RemoveAccountPasswordResetState(int accountId, bool isPasswordReseted)
		{
			// Removes the reset state by account id. isPasswordReseted is forwarded for the
			// controller to use.
			OrganizationController.RemoveAccountPasswordResetState(accountId, isPasswordReseted);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool IsExistsAccountPasswordResetState(int accountId)
		{
			// Reports whether a reset state was added and not yet removed for the account.
			return OrganizationController.IsExistsAccountPasswordResetState(accountId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Read)]
		public OrganizationUser GetAccountByUserPrincipalName(string userPrincipalName)
		{
			// Takes only a UPN, without an organization id. Declares Read access on users.
			return OrganizationController.GetAccountByUserPrincipalName(userPrincipalName);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId)
		{
			// Returns the address array for one mailbox account.
			return OrganizationController.GetMailboxEmailAddresses(itemId, accountId);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Edit)]
		public int AddMailboxEmailAddress(int itemId, int accountId, string emailAddress)
		{
			// Declares Edit access on users. A single address string is forwarded.
			return OrganizationController.AddMailboxEmailAddress(itemId, accountId, emailAddress);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Edit)]
		public int SetMailboxPrimaryEmailAddress(int itemId, int accountId, string emailAddress)
		{
			// Same permission as adding an address. The given address is forwarded to become the
			// primary one.
			return OrganizationController.SetMailboxPrimaryEmailAddress(itemId, accountId, emailAddress);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Edit)]
		public int DeleteMailboxEmailAddresses(int itemId, int accountId, string[] emailAddresses)
		{
			// DELETE endpoint taking an array, so several addresses can be removed in one call.
			return OrganizationController.DeleteMailboxEmailAddresses(itemId, accountId, emailAddresses);
		}

		/// <summary>
		/// Creates security group
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="displayName">Display name</param>
		/// <returns>Result code</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		[MethodAccess("SpaceExchangeServer", "secur_groups", RoleAccessType.Create)]
		public int CreateSecurityGroup(int itemId, string displayName)
		{
			// Always passes null as the third argument to CreateSecurityGroup.
			return OrganizationController.CreateSecurityGroup(itemId, displayName, null);
		}

		/// <summary>
		/// Gets security group general settings
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="accountId">Account id</param>
		/// <returns>Returns OrganizationSecurityGroup object</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		[MethodAccess("SpaceExchangeServer", "secur_groups", RoleAccessType.Read)]
		public OrganizationSecurityGroup GetSecurityGroupGeneralSettings(int itemId, int accountId)
		{
			// Always passes false and then true as the two extra arguments.
			return OrganizationController.GetSecurityGroupGeneralSettings(itemId, accountId, false, true);
		}

		/// <summary>
		/// Deletes security group
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="accountId">Account id</param>
		/// <returns>Result code</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceExchangeServer", "secur_groups", RoleAccessType.Delete)]
		public int DeleteSecurityGroup(int itemId, int accountId)
		{
			// Declares Delete access on secur_groups and forwards both ids.
			return OrganizationController.DeleteSecurityGroup(itemId, accountId);
		}

		/// <summary>
		/// Sets organization security group general settings
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="accountId">Account id</param>
		/// <param name="displayName">Group's name</param>
		/// <param name="memberAccounts">List of group members</param>
		/// <param name="notes">Notes</param>
		/// <returns>Result code</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceExchangeServer", "secur_groups", RoleAccessType.Edit)]
		public int SetSecurityGroupGeneralSettings(int itemId, int accountId, string displayName, string[] memberAccounts,
			string notes, int organizationLocationId)
		{
			// memberAccounts is forwarded as given. The controller decides how the list affects
			// current membership.
			return OrganizationController.SetSecurityGroupGeneralSettings(itemId, accountId, displayName,
				memberAccounts, notes, organizationLocationId);
		}

		/// <summary>
		/// Gets paged list of security groups
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="filterColumn">Filter by column</param>
		/// <param name="filterValue">Filter by value</param>
		/// <param name="sortColumn">Sort by column</param>
		/// <param name="startRow">The starting row index to where the SQL server would skip before it start fetching the records</param>
		/// <param name="maximumRows">The total rows to be included on a page</param>
		/// <param name="organizationLocationId">Organization location id</param>
		/// <returns>Returns paged list of security groups</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public ExchangeAccountsPaged GetOrganizationSecurityGroupsPaged(int itemId, string filterColumn, string filterValue,
																	 string sortColumn, int startRow, int maximumRows, int organizationLocationId)
		{
			// Paging, filter and location values go through unchanged.
			return OrganizationController.GetOrganizationSecurityGroupsPaged(itemId, filterColumn, filterValue,
				sortColumn, startRow, maximumRows, organizationLocationId);
		}

		/// <summary>
		/// Adds organization object to the security group
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="accountId">Account id</param>
		/// <param name="groupName">Group name</param>
		/// <returns>Result code</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public int AddObjectToSecurityGroup(int itemId, int accountId, string groupName)
		{
			// Adds by account id to a group named by string, not by id.
			return OrganizationController.AddObjectToSecurityGroup(itemId, accountId, groupName);
		}

		/// <summary>
		/// Deletes organization object from the security group
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="accountId">Account id</param>
		/// <param name="groupName">Group name</param>
		/// <returns>Reult code</returns>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		public int DeleteObjectFromSecurityGroup(int itemId, int accountId, string groupName)
		{
			// Mirror of AddObjectToSecurityGroup, using a DELETE verb.
			return OrganizationController.DeleteObjectFromSecurityGroup(itemId, accountId, groupName);
		}

		/// <summary>
		/// Gets all security groups an account is a member of
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="accountId">Account id</param>
		/// <returns>Returns array of ExhcnageAccount objects</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public ExchangeAccount[] GetSecurityGroupsByMember(int itemId, int accountId)
		{
			// Always passes false as the third argument.
			return OrganizationController.GetSecurityGroupsByMember(itemId, accountId, false);
		}

		/// <summary>
		/// Calls the same controller method as ValidateCredentials. The only difference is the
		/// third argument, true here and false there.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool ValidateCredentialsUnsafe(string login, string password)
		{
			return OrganizationController.ValidateCredentials(login, password, true);
		}

		/// <summary>
		/// Checks the two-factor requirement for one login string.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool GetTwoFactorRequiredByLogin(string login)
		{
			return OrganizationController.GetTwoFactorRequiredByLogin(login);
		}

		/// <summary>
		/// Takes no arguments. The controller decides whose requirement is reported.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool GetTwoFactorRequired()
		{
			return OrganizationController.GetTwoFactorRequired();
		}

		/// <summary>
		/// Looks up the external-login MFA setting by account id.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool IsExternalLoginMfaEnabled(int accountId)
		{
			return OrganizationController.IsExternalLoginMfaEnabled(accountId);
		}

		/// <summary>
		/// Returns a string default rather than a bool.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public string GetTwoFactorRequiredDefault()
		{
			return OrganizationController.GetTwoFactorRequiredDefault();
		}

		/// <summary>
		/// The caller supplies the code itself. This endpoint only forwards login and code to be
		/// sent.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public void SendTwoFactorCode(string login, string code)
		{
			OrganizationController.SendTwoFactorCode(login, code);
		}

		/// <summary>
		/// Counterpart of ValidateCredentialsUnsafe, with the third controller argument always
		/// false.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool ValidateCredentials(string login, string password)
		{
			return OrganizationController.ValidateCredentials(login, password, false);            
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationDomainName GetOrganizationDomainByDomain(string login)
		{
			// The parameter is named login but is passed unchanged to a method named for domain
			// lookup.
			return OrganizationController.GetOrganizationDomainByDomain(login);
		}

		/// <summary>
		/// Search organization accounts
		/// </summary>
		/// <param name="itemId">Space id</param>
		/// <param name="filterColumn">Store filter column</param>
		/// <param name="filterValue">Store filter value</param>
		/// <param name="sortColumn">Soort column</param>
		/// <param name="includeOnlySecurityGroups">Include security groups</param>
		/// <returns></returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<ExchangeAccount> SearchOrganizationAccounts(int itemId, string filterColumn, string filterValue,
			string sortColumn, bool includeOnlySecurityGroups)
		{
			// Forwards all five search values. includeOnlySecurityGroups limits the results as the
			// controller defines.
			return OrganizationController.SearchOrganizationAccounts(itemId, filterColumn, filterValue, sortColumn, includeOnlySecurityGroups);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<ExchangeAccount> SearchOrganizationAccountsWithFoldersPermissions(int itemId, string filterColumn, string filterValue,
																					string sortColumn, bool includeOnlySecurityGroups)
		{
			// Same arguments as SearchOrganizationAccounts, routed to the variant that includes
			// folder permissions.
			return OrganizationController
				.SearchOrganizationAccountsWithFoldersPermissions(itemId, filterColumn, filterValue, sortColumn, includeOnlySecurityGroups);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public string GenerateSecurityGroupReport(int itemId)
		{
			// Returns the report as a string for one organization.
			return OrganizationController.GenerateSecurityGroupReport(itemId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<AdditionalGroup> GetAdditionalGroups(int userId)
		{
			// Additional groups are keyed by user id, not by organization item id.
			return OrganizationController.GetAdditionalGroups(userId);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void UpdateAdditionalGroup(int groupId, string groupName)
		{
			// Renames by group id.
			OrganizationController.UpdateAdditionalGroup(groupId, groupName);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		public void DeleteAdditionalGroup(int groupId)
		{
			// Deletes by group id. Returns nothing.
			OrganizationController.DeleteAdditionalGroup(groupId);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public int AddAdditionalGroup(int userId, string groupName)
		{
			// Returns the controller's int for the group added under userId.
			return OrganizationController.AddAdditionalGroup(userId, groupName);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public ServiceLevel[] GetSupportServiceLevels()
		{
			// Takes no scope argument and returns all levels the controller reports.
			return OrganizationController.GetSupportServiceLevels();
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void UpdateSupportServiceLevel(int levelID, string levelName, string levelDescription, string color)
		{
			// Updates name, description and color by level id.
			OrganizationController.UpdateSupportServiceLevel(levelID, levelName, levelDescription, color);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		public ResultObject DeleteSupportServiceLevel(int levelId)
		{
			// Unlike the add and update calls, this returns a ResultObject from the controller.
			return OrganizationController.DeleteSupportServiceLevel(levelId);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public int AddSupportServiceLevel(string levelName, string levelDescription, string color)
		{
			// Returns the controller's int result for the new level.
			return OrganizationController.AddSupportServiceLevel(levelName, levelDescription, color);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public ServiceLevel GetSupportServiceLevel(int levelID)
		{
			// Looks up a single level by id.
			return OrganizationController.GetSupportServiceLevel(levelID);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public bool CheckIsServiceLevelRequired(int itemId)
		{
			// Checks per organization whether a service level is required.
			return OrganizationController.CheckIsServiceLevelRequired(itemId);
		}

		#region Organization Locations
		/// <summary>
		/// Each of the three location writes declares its own access type on the locations
		/// permission: Create here, then Edit and Delete.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		[MethodAccess("SpaceExchangeServer", "locations", RoleAccessType.Create)]
		public int AddOrganizationLocation(int itemId, OrganizationLocation location)
		{
			return OrganizationController.AddOrganizationLocation(itemId, location);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceExchangeServer", "locations", RoleAccessType.Edit)]
		public int UpdateOrganizationLocation(int itemId, OrganizationLocation location)
		{
			// Edit access on locations. The location object comes from the request body.
			return OrganizationController.UpdateOrganizationLocation(itemId, location);
		}
		/// <summary>
		/// Delete access on locations. Both the organization and the location id are forwarded.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceExchangeServer", "locations", RoleAccessType.Delete)]
		public int DeleteOrganizationLocation(int itemId, int id)
		{
			return OrganizationController.DeleteOrganizationLocation(itemId, id);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationLocation GetOrganizationLocation(int itemId, int id)
		{
			// Needs both the organization and the location id.
			return OrganizationController.GetOrganizationLocation(itemId, id);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationLocation GetOrganizationLocationFast(int id)
		{
			// Takes only the location id, unlike GetOrganizationLocation.
			return OrganizationController.GetOrganizationLocationFast(id);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public OrganizationLocation GetDefaultLocationByUserId(int userid)
		{
			// Finds a default location by user id rather than by organization.
			return OrganizationController.GetDefaultLocationByUserId(userid);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<OrganizationLocation> GetOrganizationLocations(int itemId)
		{
			// Returns the organization's location list from the controller.
			return OrganizationController.GetOrganizationLocations(itemId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<OrganizationLocation> GetOrganizationLocationsFromDb(int itemId, bool withDefault = true)
		{
			// withDefault is true when omitted and is forwarded unchanged.
			return OrganizationController.GetOrganizationLocationsFromDb(itemId, withDefault);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<EmailSignature> GetOrganizationEmailSignatures(int itemId)
		{
			// Lists signatures for one organization.
			return OrganizationController.GetOrganizationEmailSignatures(itemId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public EmailSignature GetEmailSignatureById(int id)
		{
			// Looks up by signature id alone.
			return OrganizationController.GetEmailSignatureById(id);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public void AddEmailSignature(EmailSignature signature)
		{
			// Takes the full signature object in the request body.
			OrganizationController.AddEmailSignature(signature);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void UpdateEmailSignature(EmailSignature signature)
		{
			// PATCH with the full signature object. The controller matches it to the stored one.
			OrganizationController.UpdateEmailSignature(signature);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "DELETE")]
		public void DeleteEmailSignature(int signatureId, int itemId)
		{
			// Both the signature id and the organization id are forwarded.
			OrganizationController.DeleteEmailSignature(signatureId, itemId);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void UpdateOrganizationUsersSignatures(int itemId)
		{
			// Always passes false as the second argument.
			OrganizationController.UpdateOrganizationUsersSignatures(itemId, false);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public void UpdateExchangeAccountEmailSignature(int accountId, int itemId)
		{
			// Single-account counterpart of UpdateOrganizationUsersSignatures. accountId comes
			// first.
			OrganizationController.UpdateExchangeAccountEmailSignature(accountId, itemId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<OrganizationLocation> GetPeerAvailableOrganizationLocations(int peerUserId)
		{
			// Locations are looked up by a peer user id.
			return OrganizationController.GetPeerAvailableOrganizationLocations(peerUserId);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public int SetExchangeAccountLocationId(int itemId, int accountId, int id)
		{
			// Sets the location id on one account. Returns the controller's int.
			return OrganizationController.SetExchangeAccountLocationId(itemId, accountId, id);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public int GetExchangeAccountLocationId(int itemId, int accountId)
		{
			// Read counterpart of SetExchangeAccountLocationId.
			return OrganizationController.GetExchangeAccountLocationId(itemId, accountId);
		}
		#endregion

		[WebMethod]
		[OperationContract]
		[WebGet]
		public DirectoryEntryForImport[] GetOrgDirectoryEntriesForImport(int itemId, int locationId,
			DirectoryEntryForImportFilter filter)
		{
			// Returns import candidates for one organization location, filtered as given.
			return OrganizationController.GetOrgDirectoryEntriesForImport(itemId, locationId, filter);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public DirectoryEntryForImport[] GetAllDirectoryEntriesForImport(int itemId, DirectoryEntryForImportFilter filter)
		{
			// Same as GetOrgDirectoryEntriesForImport without the location restriction.
			return OrganizationController.GetAllDirectoryEntriesForImport(itemId, filter);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Edit)]
		public int ImportDirectoryEntries(int itemId, List<DirectoryEntryForImport> entries, int locationId, int serviceLevelId)
		{
			// Declares Edit access on users. The entries list arrives in the request body, and the
			// location and service level ids are applied by the controller.
			return OrganizationController.ImportDirectoryEntries(itemId, entries, locationId, serviceLevelId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<ExchangeAccountArchive> GetExchangeAccountArchives(int itemId, int accountId)
		{
			// Lists archives for one account.
			return OrganizationController.GetExchangeAccountArchives(itemId, accountId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public ExchangeAccountArchive GetExchangeAccountArchivesById(int accountId, int archiveId)
		{
			// Looks up one archive by account and archive id. No organization id is passed.
			return OrganizationController.GetExchangeAccountArchivesById(accountId, archiveId);
		}

		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<ArchiveWizardOrg> GetOrgsWithArchiving(int storageSpaceId, string filter, string sort)
		{
			// Returns organizations with archiving for one storage space. filter and sort are
			// passed as strings.
			return OrganizationController.GetOrgsWithArchiving(storageSpaceId, filter, sort);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public void CreateNewArchiveFolders(int spaceId, int[] orgIds)
		{
			// Receives the space id and an array of organization ids in the request body.
			OrganizationController.CreateNewArchiveFolders(spaceId, orgIds);
		}

		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		public void RewriteArchiveFolderPaths(int spaceId, int[] orgIds)
		{
			// This takes the same space and organization arguments as CreateNewArchiveFolders, and
			// like it is exposed as a POST.
			OrganizationController.RewriteArchiveFolderPaths(spaceId, orgIds);			
		}

		/// <summary>
		/// Declares Read access on Servers and also checks for an active admin in the body before
		/// delegating.
		/// </summary>
		[WebMethod]
		[MethodAccess("Servers", RoleAccessType.Read)]
		[OperationContract]
		[WebGet]
		public AclTestResult[] CheckServiceAclIssues(int serviceId)
		{
			// A negative CheckAccount result means the account is not an active admin. A plain
			// Exception is thrown and the controller is never reached.
			if (SecurityContext.CheckAccount(DemandAccount.IsActiveAdmin) < 0)
				throw new Exception("Only Admins are allowed.");

			return OrganizationController.GetServiceAclIssues(serviceId);
		}

		/// <summary>
		/// Exposed with WebGet although it changes ACLs. It declares Edit access on Servers and
		/// repeats the admin check.
		/// </summary>
		[WebMethod]
		[MethodAccess("Servers", RoleAccessType.Edit)]
		[OperationContract]
		[WebGet]
		public void FixServiceAclIssue(int serviceId, string ouPath)
		{
			// Same guard as CheckServiceAclIssues, applied before the ouPath fix is forwarded.
			if (SecurityContext.CheckAccount(DemandAccount.IsActiveAdmin) < 0)
				throw new Exception("Only Admins are allowed.");

			OrganizationController.FixServiceAclIssue(serviceId, ouPath);
		}

		/// <summary>
		/// Per-organization counterpart of CheckServiceAclIssues, returning a single result.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		[MethodAccess("Servers", RoleAccessType.Read)]
		public AclTestResult CheckAclIssues(int itemId)
		{
			// Same active-admin guard before delegating.
			if (SecurityContext.CheckAccount(DemandAccount.IsActiveAdmin) < 0)
				throw new Exception("Only Admins are allowed.");

			return OrganizationController.CheckAclIssues(itemId);
		}

		/// <summary>
		/// Per-organization fix exposed with WebGet, guarded like the other ACL methods.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		[MethodAccess("Servers", RoleAccessType.Edit)]
		public void FixAclIssues(int itemId)
		{
			// Same active-admin guard; without it, only the declared Servers Edit access would
			// apply.
			if (SecurityContext.CheckAccount(DemandAccount.IsActiveAdmin) < 0)
				throw new Exception("Only Admins are allowed.");

			OrganizationController.FixAclIssues(itemId);
		}

		/// <summary>
		/// Neither a MethodAccess attribute nor a body check applies here. The array comes straight
		/// from the controller.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public Organization[] GetAllOrganizations()
		{
			return OrganizationController.GetAllOrganizations();
		}

		/// <summary>
		/// Same as GetAllOrganizations, limited by the user id passed to the controller.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public Organization[] GetAllOrganizationsByUserId(int userId)
		{
			return OrganizationController.GetAllOrganizationsByUserId(userId);
		}


		/// <summary>
		/// Takes the task data model in the request body. Returns the controller's int result.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "PATCH")]
		public int SetCreateNewUserTask(CreateUserTaskExecuteDataModel data)
		{
			return OrganizationController.SetCreateNewUserTask(data);
		}
	}
}
