/*
 * Each method sends one SOAP operation to the server and returns the decoded reply. It puts its
 * arguments into an object array in parameter order, passes that array and the operation name to
 * the inherited Invoke, and casts the first element of the returned array to its declared return
 * type. Void methods ignore the reply. Every method uses a document/literal, wrapped binding under
 * one shared namespace and sends the member named Settings as a SOAP header. The file keeps no
 * state of its own, and nothing on the client side makes callers invoke these methods in any
 * order.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using TalleRex.Core.Web;

namespace TalleRex.Providers.MicrosoftOnline {
	public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {

		/// <summary>
		/// The SOAP action is the shared namespace followed by the operation name. Wrapped style
		/// puts the parameters inside one request element named after the operation.
		/// SoapHeader("Settings") attaches the current value of the Settings member to the call, so
		/// that member must be set before any method here is called.
		/// </summary>
		[SoapDocumentMethod("http://smbsaas/TalleRex/server/GetProfileByTenantId", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped), SoapHeader("Settings")]
		public Providers.MicrosoftOnlineServices.Office365.O365Profile GetProfileByTenantId(System.Guid tenantId) {
			// The string given to Invoke must match this method's name, because Invoke uses it to
			// find the method's SOAP attributes. The array must list the arguments in the same
			// order as the method signature.
			object[] results = this.Invoke("GetProfileByTenantId", new object[] {
				tenantId});
			// The first element of results holds the decoded return value. If the reply decodes to
			// a different type, this cast throws InvalidCastException.
			return (Providers.MicrosoftOnlineServices.Office365.O365Profile)(results[0]);
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/SetCustomerBudget", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public void SetCustomerBudget(System.Guid tenantId, decimal budget) {
			// No result is read here, so the server can only signal failure by making Invoke
			// throw.
			this.Invoke("SetCustomerBudget", new object[] {
				tenantId,
				budget});
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/GetCustomerBudget", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public decimal GetCustomerBudget(System.Guid tenantId) {
			object[] results = this.Invoke("GetCustomerBudget", new object[] {
				tenantId});
			// This unboxes to decimal, so a null first element throws instead of returning zero.
			return ((decimal) (results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/CheckProductUpgradeEligibility", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility CheckProductUpgradeEligibility(string tenantId) {
			// Unlike the Guid-based calls around it, tenantId is a string here. It is sent exactly
			// as the caller formats it, with no parsing or validation.
			object[] results = this.Invoke("CheckProductUpgradeEligibility", new object[] {
				tenantId});
			return ((Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/CreateProductUpgradeRequest", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public string CreateProductUpgradeRequest(string tenantId) {
			// The string reply is returned unchanged and may be null if the response carries no
			// value.
			object[] results = this.Invoke("CreateProductUpgradeRequest", new object[] {
				tenantId});
			return ((string)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/CheckStatusProductUpgradeRequest", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public bool CheckStatusProductUpgradeRequest(string tenantId, string upgradeId) {
			// The two string arguments go out in the order tenantId, then upgradeId. Swapping them
			// in the array would swap them on the wire without any compile-time error.
			object[] results = this.Invoke("CheckStatusProductUpgradeRequest", new object[] {
				tenantId,
				upgradeId});
			// A null reply makes this unboxing to bool throw rather than yield false.
			return ((bool)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/GetAzurePlanCatalogItemId", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public string GetAzurePlanCatalogItemId() {
			// The operation takes no parameters, so an empty array is passed and the wrapped
			// request element has no child elements.
			object[] results = this.Invoke("GetAzurePlanCatalogItemId", new object[0]);
			return ((string)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/UpdateProfile", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.Common.ResultObject UpdateProfile(System.Guid tenantId, Providers.MicrosoftOnlineServices.Office365.O365Profile profile) {
			// XmlSerializer turns the profile object into child elements of the request. Only its
			// serializable public members reach the server.
			object[] results = this.Invoke("UpdateProfile", new object[] {
				tenantId,
				profile});
			return ((Providers.Common.ResultObject)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/CreateCustomer", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.MicrosoftOnlineServices.Office365.O365CustomerCreateResult CreateCustomer(Providers.MicrosoftOnlineServices.Office365.O365CreateCustomer customer) {
			// The whole customer object goes in one argument, and the typed result object comes
			// back as the first element of results.
			object[] results = this.Invoke("CreateCustomer", new object[] {
				customer});
			return ((Providers.MicrosoftOnlineServices.Office365.O365CustomerCreateResult)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/DeleteCustomer", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public void DeleteCustomer(System.Guid tenantId) {
			// Deletion returns nothing, so a caller can tell success only by the absence of an
			// exception.
			this.Invoke("DeleteCustomer", new object[] {
				tenantId});
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/DeletePartnerCustomerRelationship", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public void DeletePartnerCustomerRelationship(System.Guid tenantId) {
			// This has the same shape as DeleteCustomer but calls a different operation name. Keep
			// the name string and the attribute's action in step if either changes.
			this.Invoke("DeletePartnerCustomerRelationship", new object[] {
				tenantId});
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/AddO365Domain", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.MicrosoftOnlineServices.Office365.O365DomainInfoResult AddO365Domain(Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName) {
			// orgSettings is sent with every domain and user call. The proxy does not hold
			// per-organization state, so each call must carry it.
			object[] results = this.Invoke("AddO365Domain", new object[] {
				orgSettings,
				domainName});
			return ((Providers.MicrosoftOnlineServices.Office365.O365DomainInfoResult)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/ChangeO365DomainType", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.Common.ResultObject ChangeO365DomainType(Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName, Providers.MicrosoftOnlineServices.MosDomainTypes type) {
			// XmlSerializer writes the enum argument as its member name, not its numeric value.
			// Renaming an enum member therefore changes the data sent.
			object[] results = this.Invoke("ChangeO365DomainType", new object[] {
				orgSettings,
				domainName,
				type});
			return ((Providers.Common.ResultObject)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/GetO365Domain", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.MicrosoftOnlineServices.Office365.O365DomainInfo GetO365Domain(Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName) {
			// This sends the same two arguments as AddO365Domain but returns a domain info object,
			// not a result wrapper.
			object[] results = this.Invoke("GetO365Domain", new object[] {
				orgSettings,
				domainName});
			return ((Providers.MicrosoftOnlineServices.Office365.O365DomainInfo)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/GetO365DomainVerificationDns", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.MicrosoftOnlineServices.Office365.O365DomainVerificationDns GetO365DomainVerificationDns(Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName) {
			// The reply is cast to the verification DNS type. A null element yields null rather
			// than an exception.
			object[] results = this.Invoke("GetO365DomainVerificationDns", new object[] {
				orgSettings,
				domainName});
			return ((Providers.MicrosoftOnlineServices.Office365.O365DomainVerificationDns)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/VerifyO365Domain", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.Common.ResultObject VerifyO365Domain(Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName) {
			// orgSettings and domainName are sent in the same order as the other domain
			// operations.
			object[] results = this.Invoke("VerifyO365Domain", new object[] {
				orgSettings,
				domainName});
			return ((Providers.Common.ResultObject)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/CreateO365User", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.HostedSolution.CreateO365UserResult CreateO365User(Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, string orgDistinguishedName, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired) {
			// The seven arguments are listed in exactly the signature order. Adding or reordering
			// a parameter means editing both the signature and this array together.
			object[] results = this.Invoke("CreateO365User", new object[] {
				orgSettings,
				userPrincipalName,
				azureObjectId,
				orgDistinguishedName,
				managerPrincipalName,
				managerAzureObjectId,
				passwordNeverExpired});
			return ((Providers.HostedSolution.CreateO365UserResult)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/CreateUserInAAD", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.HostedSolution.CreateUserInAADResult CreateUserInAAD(Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string country, bool passwordNeverExpired) {
			// Four arguments go out in signature order. country is sent as an ordinary string.
			object[] results = this.Invoke("CreateUserInAAD", new object[] {
				orgSettings,
				userPrincipalName,
				country,
				passwordNeverExpired});
			return ((Providers.HostedSolution.CreateUserInAADResult)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/GetAADUsers", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.MicrosoftOnlineServices.AzureAD.UsersResponse GetAADUsers(System.Guid tenantId, string deltaUrl) {
			// tenantId is a Guid here, while the neighbouring user calls take an
			// OrganizationO365Settings. deltaUrl is forwarded unchanged.
			object[] results = this.Invoke("GetAADUsers", new object[] {
				tenantId,
				deltaUrl});
			return ((Providers.MicrosoftOnlineServices.AzureAD.UsersResponse)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/GetAADUser", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.MicrosoftOnlineServices.AzureAD.User GetAADUser(Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName) {
			// The parameter is named o365Settings, not orgSettings. Only its position, the first
			// element, matters to Invoke.
			object[] results = this.Invoke("GetAADUser", new object[] {
				o365Settings,
				userPrincipalName});
			return ((Providers.MicrosoftOnlineServices.AzureAD.User)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/SetAADUserDateProperty", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public void SetAADUserDateProperty(Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string propertyName, System.DateTime value) {
			// The DateTime is sent in xs:dateTime form, and its Kind decides whether a time-zone
			// offset is written. Callers should set Kind to suit what the server expects.
			this.Invoke("SetAADUserDateProperty", new object[] {
				o365Settings,
				userPrincipalName,
				propertyName,
				value});
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/GetAADUsersStrongAuthenticationData", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.MicrosoftOnlineServices.AzureAD.UserStrongAuthentication[] GetAADUsersStrongAuthenticationData(Providers.HostedSolution.OrganizationO365Settings orgSettings) {
			// Only orgSettings is sent, and the reply is read as an array.
			object[] results = this.Invoke("GetAADUsersStrongAuthenticationData", new object[] {
				orgSettings});
			// The cast is to the array type itself, so a null reply returns null rather than an
			// empty array.
			return ((Providers.MicrosoftOnlineServices.AzureAD.UserStrongAuthentication[])(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/RemoveO365User", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.ResultObjects.IntResult RemoveO365User(Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId) {
			// The parameter order is orgSettings, userPrincipalName, azureObjectId, the same as
			// the first three arguments of CreateO365User.
			object[] results = this.Invoke("RemoveO365User", new object[] {
				orgSettings,
				userPrincipalName,
				azureObjectId});
			return ((Providers.ResultObjects.IntResult)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/GetO365ApiClientCredential", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.MicrosoftOnlineServices.Office365.O365ApiClientCredentialResult GetO365ApiClientCredential([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.Guid> tenantId) {
			// A null tenantId boxes to null in this array. Because the parameter has
			// IsNullable=true, the serializer writes an element marked nil instead of leaving the
			// element out.
			object[] results = this.Invoke("GetO365ApiClientCredential", new object[] {
				tenantId});
			return ((Providers.MicrosoftOnlineServices.Office365.O365ApiClientCredentialResult)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/RegenerateO365ApiClientCredential", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.ResultObjects.StringResultObject RegenerateO365ApiClientCredential([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.Guid> tenantId) {
			// The nullable tenantId is handled as in GetO365ApiClientCredential. The reply is cast
			// to StringResultObject.
			object[] results = this.Invoke("RegenerateO365ApiClientCredential", new object[] {
				tenantId});
			return ((Providers.ResultObjects.StringResultObject)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/RemoveO365ApiClientCredential", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.Common.ResultObject RemoveO365ApiClientCredential([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.Guid> tenantId) {
			// Null and non-null tenantId values take the same path as the two credential calls
			// above, with a plain ResultObject as the reply.
			object[] results = this.Invoke("RemoveO365ApiClientCredential", new object[] {
				tenantId});
			return ((Providers.Common.ResultObject)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/O365RegisterNewApiClient", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult O365RegisterNewApiClient([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.Guid> tenantId) {
			// This is the fourth call with a nullable tenantId. Its reply type is specific to this
			// operation and is cast directly from results.
			object[] results = this.Invoke("O365RegisterNewApiClient", new object[] {
				tenantId});
			return ((Providers.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/RemoveO365Domain", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.Common.ResultObject RemoveO365Domain(Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName) {
			// Removal returns a ResultObject rather than being void, so callers can inspect the
			// outcome instead of relying only on exceptions.
			object[] results = this.Invoke("RemoveO365Domain", new object[] {
				orgSettings,
				domainName});
			return ((Providers.Common.ResultObject)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/SetO365UserPassword", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.Common.ResultObject SetO365UserPassword(Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string password, string azureObjectId) {
			// Here the password comes before azureObjectId, whereas in SetO365UserEnabling
			// azureObjectId comes before the flag. Each array must follow its own signature.
			object[] results = this.Invoke("SetO365UserPassword", new object[] {
				orgSettings,
				userPrincipalName,
				password,
				azureObjectId});
			return ((Providers.Common.ResultObject)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/SetO365UserEnabling", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.Common.ResultObject SetO365UserEnabling(Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, bool isEnable) {
			// isEnable is sent last, after both user identifiers.
			object[] results = this.Invoke("SetO365UserEnabling", new object[] {
				orgSettings,
				userPrincipalName,
				azureObjectId,
				isEnable});
			return ((Providers.Common.ResultObject)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/SetO365PasswordPolicy", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.Common.ResultObject SetO365PasswordPolicy(string domainName, Providers.HostedSolution.OrganizationO365Settings o365Settings, Providers.HostedSolution.OrganizationPasswordSettings pswSettings) {
			// domainName comes first here, ahead of the settings objects, unlike the domain
			// methods above. The array mirrors that order.
			object[] results = this.Invoke("SetO365PasswordPolicy", new object[] {
				domainName,
				o365Settings,
				pswSettings});
			return ((Providers.Common.ResultObject)(results[0]));
		}

		[SoapHeader("Settings"), SoapDocumentMethod("http://smbsaas/TalleRex/server/SetO365UserPasswordNeverExpire", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public Providers.Common.ResultObject SetO365UserPasswordNeverExpire(string userPrincipalName, Providers.HostedSolution.OrganizationO365Settings o365Settings, bool value) {
			// userPrincipalName comes before o365Settings here, the reverse of most user calls.
			// Reusing an argument array from another method would misplace them.
			object[] results = this.Invoke("SetO365UserPasswordNeverExpire", new object[] {
				userPrincipalName,
				o365Settings,
				value});
			// The reply is cast to ResultObject like the other setters, and a mismatched type
			// throws InvalidCastException.
			return ((Providers.Common.ResultObject)(results[0]));
		}
	}
}
