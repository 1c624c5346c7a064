/*
 * Exposes Microsoft Online operations for customers, domains, users and API client credentials as
 * one web service. It can be reached both as an ASMX SOAP endpoint and as a WCF contract with REST
 * verbs, so every public method carries both attribute sets and declares the "Settings" SOAP
 * header for each stack. No method does work of its own: each reads the provider from the base
 * class through MicrosoftOnlineProvider, passes its arguments through unchanged and returns what
 * the provider returns. Some methods wrap that call in start and end log entries labelled with
 * ProviderSettings.ProviderName, and log and rethrow any exception; the others call straight
 * through with no logging.
 */
using System;
using System.Web;
using System.ComponentModel;
using System.Security.Policy;
using System.Xml.Serialization;
using System.Web.Services;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.OS;
using Microsoft.Web.Services3;
using TalleRex.Providers.Web;
using TalleRex.Providers.ResultObjects;
using TalleRex.Core.Web.WCF;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using AsmxSoapHeader = System.Web.Services.Protocols.SoapHeaderAttribute;
using WcfSoapHeader = TalleRex.Core.Web.WCF.SoapHeaderAttribute;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
	[WebService(Namespace = "http://elvilio/TalleRex/server/")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[PolicyAttribute("ServerPolicy")]
	[SoapHeadersAttribute]
	[ToolboxItem(false)]

	[ServiceContract(Namespace = "http://elvilio/TalleRex/server/")]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]

	public partial class MicrosoftOnlineServices : HostingServiceProviderWebService, IMicrosoftOnlineServices, TalleRex.Providers.Base.SharePointOnlineServices.ISharePointOnlineService, TalleRex.Providers.ExchangeOnlineServices.IExchangeOnlineServer, TalleRex.Providers.MicrosoftOnlineServices.AzureAD.IAzureService, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.ISkypeOnlineService, TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.IAzureInformationProtectionService
	{
		/// <summary>
		/// Casts the base class's Provider again on every access, because the expression body is
		/// evaluated each time. A provider that does not implement IMicrosoftOnlineServices
		/// therefore surfaces as an InvalidCastException from whichever method touched it. In the
		/// logged methods that exception lands inside the try block and is logged.
		/// </summary>
		private IMicrosoftOnlineServices MicrosoftOnlineProvider => (IMicrosoftOnlineServices)Provider;

		#region AzurePlan

		/// <summary>
		/// Reports whether the tenant exists as a customer. Because an exception skips WriteEnd, a
		/// start entry with no matching end entry in the log marks a call that failed.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public BoolResult CustomerExist(Guid tenantId)
		{
			// Same shape as every logged method here: start entry, provider call, end entry,
			// return. On any exception only the error entry is written before the rethrow.
			try
			{
				Log.WriteStart("'{0}' CustomerExist", ProviderSettings.ProviderName);
				var ret = MicrosoftOnlineProvider.CustomerExist(tenantId);
				Log.WriteEnd("'{0}' CustomerExist", ProviderSettings.ProviderName);
				return ret;
			}
			catch (Exception ex)
			{
				// Logs the exception with the provider name interpolated before rethrowing, so the
				// caller still receives the original exception.
				Log.WriteError($"'{ProviderSettings.ProviderName}' CustomerExist", ex);
				// A bare throw keeps the original stack trace, whereas throw ex would restart it
				// at this line.
				throw;
			}
		}

        /// <summary>
        /// Passes the tenant id straight to the provider with no logging, so a failure here leaves
        /// no entry from this layer and propagates as it is.
        /// </summary>
        [WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebGet]
        public BoolResult IsAllowedDelegateAccessForCustomer(Guid tenantId)
        {
            return MicrosoftOnlineProvider.IsAllowedDelegateAccessForCustomer(tenantId);
        }

		/// <summary>
		/// The log entries use the label GetProfileByCustomerId, not this method's name, so search
		/// the log by that label when tracing calls to it.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public O365Profile GetProfileByTenantId(Guid tenantId)
		{
			try
			{
				Log.WriteStart("'{0}' GetProfileByCustomerId", ProviderSettings.ProviderName);
				var ret = MicrosoftOnlineProvider.GetProfileByTenantId(tenantId);
				Log.WriteEnd("'{0}' GetProfileByCustomerId", ProviderSettings.ProviderName);
				return ret;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' GetProfileByCustomerId", ex);
				throw;
			}
		}

		/// <summary>
		/// Exposed as PATCH on the WCF side. No range check happens in this layer, so a zero or
		/// negative budget reaches the provider exactly as sent.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "PATCH")]
		public void SetCustomerBudget(Guid tenantId, decimal budget)
		{
			MicrosoftOnlineProvider.SetCustomerBudget(tenantId, budget);
		}

		/// <summary>
		/// Returns the provider's bare decimal with no result object around it, so an error can
		/// reach the caller only as an exception.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public decimal GetCustomerBudget(Guid tenantId)
		{
			return MicrosoftOnlineProvider.GetCustomerBudget(tenantId);
		}

        /// <summary>
        /// Takes the tenant id as a string, unlike the Guid parameters of the customer methods, so
        /// its format is not checked by binding and is passed on verbatim.
        /// </summary>
        [WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebGet]
        public AzureProductUpgradesEligibility CheckProductUpgradeEligibility(string tenantId)
        {
            return MicrosoftOnlineProvider.CheckProductUpgradeEligibility(tenantId);
        }

        /// <summary>
        /// Forwards the string tenant id and returns the provider's string as is; nothing in this
        /// layer parses or validates either value.
        /// </summary>
        [WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebInvoke(Method = "POST")]
        public string CreateProductUpgradeRequest(string tenantId)
        {
            return MicrosoftOnlineProvider.CreateProductUpgradeRequest(tenantId);
        }

        /// <summary>
        /// Both ids are strings forwarded verbatim. The bool result carries no error detail, so
        /// from this layer only a provider exception signals a failure.
        /// </summary>
        [WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebGet]
        public bool CheckStatusProductUpgradeRequest(string tenantId, string upgradeId)
        {
            return MicrosoftOnlineProvider.CheckStatusProductUpgradeRequest(tenantId, upgradeId);
        }

		/// <summary>
		/// Takes no arguments, so the returned id depends only on the provider instance in use.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public string GetAzurePlanCatalogItemId()
		{
			return MicrosoftOnlineProvider.GetAzurePlanCatalogItemId();
		}

		/// <summary>
		/// Wrapped in the logging pattern. The profile is forwarded as received, including a null
		/// one, since nothing here checks it.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "PATCH")]
		public ResultObject UpdateProfile(Guid tenantId, O365Profile profile)
		{
			try
			{
				Log.WriteStart("'{0}' UpdateProfile", ProviderSettings.ProviderName);
				var ret = MicrosoftOnlineProvider.UpdateProfile(tenantId, profile);
				Log.WriteEnd("'{0}' UpdateProfile", ProviderSettings.ProviderName);
				return ret;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' UpdateProfile", ex);
				throw;
			}
		}

		/// <summary>
		/// Forwards the whole create request in one call. Any outcome detail is whatever the
		/// provider puts in the returned O365CustomerCreateResult.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "POST")]
		public O365CustomerCreateResult CreateCustomer(O365CreateCustomer customer)
		{
			try
			{
				Log.WriteStart("'{0}' CreateCustomer", ProviderSettings.ProviderName);
				var ret = MicrosoftOnlineProvider.CreateCustomer(customer);
				Log.WriteEnd("'{0}' CreateCustomer", ProviderSettings.ProviderName);
				return ret;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' CreateCustomer", ex);
				throw;
			}
		}

		/// <summary>
		/// DELETE on the WCF side, with no return value and no logging, so the caller learns of a
		/// failure only through an exception.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "DELETE")]
		public void DeleteCustomer(Guid tenantId)
		{
			MicrosoftOnlineProvider.DeleteCustomer(tenantId);
		}

		/// <summary>
		/// Forwards to the provider's relationship removal as a call separate from DeleteCustomer;
		/// this layer enforces no order between the two.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "DELETE")]
		public void DeletePartnerCustomerRelationship(Guid tenantId)
		{
			MicrosoftOnlineProvider.DeletePartnerCustomerRelationship(tenantId);
		}

		#endregion

		#region Domains

		/// <summary>
		/// Adds the domain under the organization's settings. Like the other domain methods, it
		/// takes the orgSettings and domainName pair first.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "POST")]
		public O365DomainInfoResult AddO365Domain(OrganizationO365Settings orgSettings, string domainName)
		{
			try
			{
				Log.WriteStart("'{0}' AddO365Domain", ProviderSettings.ProviderName);
				var o365DomainInfoResult = MicrosoftOnlineProvider.AddO365Domain(orgSettings, domainName);
				Log.WriteEnd("'{0}' AddO365Domain", ProviderSettings.ProviderName);
				return o365DomainInfoResult;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' AddO365Domain", ex);
				throw;
			}
		}

		/// <summary>
		/// The target MosDomainTypes value is forwarded as is; nothing here compares it with the
		/// domain's current type.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public ResultObject ChangeO365DomainType(OrganizationO365Settings orgSettings, string domainName, MosDomainTypes type)
		{
			try
			{
				Log.WriteStart("'{0}' ChangeO365DomainType", ProviderSettings.ProviderName);
				var resultObject = MicrosoftOnlineProvider.ChangeO365DomainType(orgSettings, domainName, type);
				Log.WriteEnd("'{0}' ChangeO365DomainType", ProviderSettings.ProviderName);
				return resultObject;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' ChangeO365DomainType", ex);
				throw;
			}
		}

		/// <summary>
		/// Returns the provider's domain info directly rather than inside a result object, with no
		/// check on what comes back.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public O365DomainInfo GetO365Domain(OrganizationO365Settings orgSettings, string domainName)
		{
			try
			{
				Log.WriteStart("'{0}' GetO365Domain", ProviderSettings.ProviderName);
				var o365Domain = MicrosoftOnlineProvider.GetO365Domain(orgSettings, domainName);
				Log.WriteEnd("'{0}' GetO365Domain", ProviderSettings.ProviderName);
				return o365Domain;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' GetO365Domain", ex);
				throw;
			}
		}

		/// <summary>
		/// Forwards under the logging pattern and returns the provider's verification DNS object
		/// unchanged.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public O365DomainVerificationDns GetO365DomainVerificationDns(OrganizationO365Settings orgSettings, string domainName)
		{
			try
			{
				Log.WriteStart("'{0}' GetO365DomainVerificationDns", ProviderSettings.ProviderName);
				var o365DomainVerificationDns = MicrosoftOnlineProvider.GetO365DomainVerificationDns(orgSettings, domainName);
				Log.WriteEnd("'{0}' GetO365DomainVerificationDns", ProviderSettings.ProviderName);
				return o365DomainVerificationDns;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' GetO365DomainVerificationDns", ex);
				throw;
			}
		}

		/// <summary>
		/// The provider does the verification itself; this layer only logs start and end around it
		/// and returns the provider's result object.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public ResultObject VerifyO365Domain(OrganizationO365Settings orgSettings, string domainName)
		{
			try
			{
				Log.WriteStart("'{0}' VerifyO365Domain", ProviderSettings.ProviderName);
				var resultObject = MicrosoftOnlineProvider.VerifyO365Domain(orgSettings, domainName);
				Log.WriteEnd("'{0}' VerifyO365Domain", ProviderSettings.ProviderName);
				return resultObject;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' VerifyO365Domain", ex);
				throw;
			}
		}
		#endregion


		/// <summary>
		/// Logs under the label SynchronizeUserWithO365, not CreateO365User, so log searches must
		/// use that label. All eight arguments are forwarded in the order received, so any change
		/// to the provider's parameter list must be mirrored here.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "POST")]
		public CreateO365UserResult CreateO365User(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, string orgDistinguishedName, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired, OrganizationUser organizationUser)
		{
			try
			{
				Log.WriteStart("'{0}' SynchronizeUserWithO365", ProviderSettings.ProviderName);
				var syncUserResult = MicrosoftOnlineProvider.CreateO365User(
					 orgSettings,
					 userPrincipalName,
					 azureObjectId,
					 orgDistinguishedName,
					 managerPrincipalName,
					 managerAzureObjectId,
					 passwordNeverExpired,
					 organizationUser);
				Log.WriteEnd("'{0}' SynchronizeUserWithO365", ProviderSettings.ProviderName);
				return syncUserResult;
			}
			catch (Exception ex)
			{
				// Builds the error text by concatenation; it matches the label used by the start
				// and end entries.
				Log.WriteError("'" + ProviderSettings.ProviderName + "' SynchronizeUserWithO365", ex);
				throw;
			}
		}

		/// <summary>
		/// Forwards straight to the provider without logging. The country string and the
		/// passwordNeverExpired flag go through unchecked.
		/// </summary>
		[WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebInvoke(Method = "POST")]
        public CreateUserInAADResult CreateUserInAAD(OrganizationO365Settings orgSettings, string userPrincipalName, string country, bool passwordNeverExpired)
        {
            return MicrosoftOnlineProvider.CreateUserInAAD(orgSettings, userPrincipalName, country, passwordNeverExpired);
        }

        /// <summary>
        /// The deltaUrl is forwarded verbatim, so how a null or empty value is treated is decided
        /// by the provider.
        /// </summary>
        [WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebGet]
        public UsersResponse GetAADUsers(Guid tenantId, string deltaUrl)
        {
            return MicrosoftOnlineProvider.GetAADUsers(tenantId, deltaUrl);
        }

        /// <summary>
        /// Takes the organization's settings rather than a tenant Guid, unlike GetAADUsers, and
        /// forwards the principal name as given.
        /// </summary>
        [WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebGet]
        public User GetAADUser(OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            return MicrosoftOnlineProvider.GetAADUser(o365Settings, userPrincipalName);
        }

        /// <summary>
        /// The propertyName is a free string forwarded together with the DateTime. Nothing here
        /// limits which properties can be set.
        /// </summary>
        [WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetAADUserDateProperty(OrganizationO365Settings o365Settings, string userPrincipalName, string propertyName, DateTime value)
        {
            MicrosoftOnlineProvider.SetAADUserDateProperty(o365Settings, userPrincipalName, propertyName, value);
        }

        /// <summary>
        /// Returns the provider's array directly, with no logging and no handling of a null or
        /// empty result.
        /// </summary>
        [WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebGet]
        public UserStrongAuthentication[] GetAADUsersStrongAuthenticationData(OrganizationO365Settings orgSettings)
        {
            return MicrosoftOnlineProvider.GetAADUsersStrongAuthenticationData(orgSettings);
        }

		/// <summary>
		/// Log entries use the label DesynchronizeUserWithO365. The user is identified by both
		/// principal name and Azure object id, and both are forwarded.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "DELETE")]
		public IntResult RemoveO365User(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId)
		{
			try
			{
				Log.WriteStart("'{0}' DesynchronizeUserWithO365", ProviderSettings.ProviderName);
				var desyncUserResult = MicrosoftOnlineProvider.RemoveO365User(orgSettings, userPrincipalName, azureObjectId);
				Log.WriteEnd("'{0}' DesynchronizeUserWithO365", ProviderSettings.ProviderName);
				return desyncUserResult;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' DesynchronizeUserWithO365", ex);
				throw;
			}
		}

		#region O365 API Client Credentials
		/// <summary>
		/// The nullable tenantId passes through as is, so a null reaches the provider unchanged and
		/// the provider decides what it selects.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public O365ApiClientCredentialResult GetO365ApiClientCredential(Guid? tenantId)
		{
			try
			{
				Log.WriteStart("'{0}' GetO365ApiClientCredential", ProviderSettings.ProviderName);
				var res = MicrosoftOnlineProvider.GetO365ApiClientCredential(tenantId);
				Log.WriteEnd("'{0}' GetO365ApiClientCredential", ProviderSettings.ProviderName);
				return res;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' GetO365ApiClientCredential", ex);
				throw;
			}
		}

		/// <summary>
		/// Returns the provider's StringResultObject unchanged under the logging pattern. The log
		/// records only start, end or error, never the returned value.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public StringResultObject RegenerateO365ApiClientCredential(Guid? tenantId)
		{
			try
			{
				Log.WriteStart("'{0}' RegenerateO365ApiClientCredential", ProviderSettings.ProviderName);
				var res = MicrosoftOnlineProvider.RegenerateO365ApiClientCredential(tenantId);
				Log.WriteEnd("'{0}' RegenerateO365ApiClientCredential", ProviderSettings.ProviderName);
				return res;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' RegenerateO365ApiClientCredential", ex);
				throw;
			}
		}

		/// <summary>
		/// Exposed as DELETE on the WCF side. It treats the nullable tenantId the same way as the
		/// other credential methods.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "DELETE")]
		public ResultObject RemoveO365ApiClientCredential(Guid? tenantId)
		{
			try
			{
				Log.WriteStart("'{0}' RemoveO365ApiClientCredential", ProviderSettings.ProviderName);
				var res = MicrosoftOnlineProvider.RemoveO365ApiClientCredential(tenantId);
				Log.WriteEnd("'{0}' RemoveO365ApiClientCredential", ProviderSettings.ProviderName);
				return res;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' RemoveO365ApiClientCredential", ex);
				throw;
			}
		}

		/// <summary>
		/// Like the other credential methods, forwards the nullable tenantId under the logging
		/// pattern and returns the provider's result as is.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebGet]
		public O365RegisterNewApiClientResult O365RegisterNewApiClient(Guid? tenantId)
		{
			try
			{
				Log.WriteStart("'{0}' O365RegisterNewApiClient", ProviderSettings.ProviderName);
				var res = MicrosoftOnlineProvider.O365RegisterNewApiClient(tenantId);
				Log.WriteEnd("'{0}' O365RegisterNewApiClient", ProviderSettings.ProviderName);
				return res;

			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' O365RegisterNewApiClient", ex);
				throw;
			}
		}
		#endregion

		#region HE Table
		/// <summary>
		/// Removes the domain through the provider, using the same orgSettings and domainName pair
		/// that AddO365Domain takes.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "DELETE")]
		public ResultObject RemoveO365Domain(OrganizationO365Settings orgSettings, string domainName)
		{
			try
			{
				Log.WriteStart("'{0}' RemoveO365Domain", ProviderSettings.ProviderName);
				var resultObject = MicrosoftOnlineProvider.RemoveO365Domain(orgSettings, domainName);
				Log.WriteEnd("'{0}' RemoveO365Domain", ProviderSettings.ProviderName);
				return resultObject;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' RemoveO365Domain", ex);
				throw;
			}
		}

		/// <summary>
		/// The password is forwarded to the provider but never written to the log; only the method
		/// label and the provider name are.
		/// </summary>
		[WebMethod]
		[AsmxSoapHeader("Settings")]
		[OperationContract]
		[WcfSoapHeader("Settings")]
		[WebInvoke(Method = "PATCH")]
		public ResultObject SetO365UserPassword(OrganizationO365Settings orgSettings, string userPrincipalName, string password, string azureObjectId)
		{
			try
			{
                Log.WriteStart("'{0}' SetO365UserPassword", ProviderSettings.ProviderName);
                var resultObject = MicrosoftOnlineProvider.SetO365UserPassword(orgSettings, userPrincipalName, password, azureObjectId);
                Log.WriteEnd("'{0}' SetO365UserPassword", ProviderSettings.ProviderName);
                return resultObject;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' SetO365UserPassword", ex);
				throw;
			}
		}

       /// <summary>
       /// The isEnable flag is forwarded as given, so this one call both enables and disables the
       /// user.
       /// </summary>
       [WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public ResultObject SetO365UserEnabling(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, bool isEnable)
        {
            try
            {
                Log.WriteStart("'{0}' SetO365UserEnabling", ProviderSettings.ProviderName);
                var resultObject = MicrosoftOnlineProvider.SetO365UserEnabling(orgSettings, userPrincipalName, azureObjectId, isEnable );
                Log.WriteEnd("'{0}' SetO365UserEnabling", ProviderSettings.ProviderName);
                return resultObject;
            }
            catch (Exception ex)
            {
                // Concatenated rather than interpolated, but it produces the same message form as
                // the other error entries.
                Log.WriteError("'" + ProviderSettings.ProviderName + "' SetO365UserEnabling", ex);
                throw;
            }
        }

		/// <summary>
		/// Here domainName comes first, before the settings, unlike the domain methods, so
		/// positional callers must keep that order.
		/// </summary>
		[WebMethod]
        [AsmxSoapHeader("Settings")]
        [OperationContract]
        [WcfSoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
		public ResultObject SetO365PasswordPolicy(string domainName, OrganizationO365Settings o365Settings, OrganizationPasswordSettings pswSettings)
		{
			try
			{
				Log.WriteStart("'{0}' SetO365PasswordPolicy", ProviderSettings.ProviderName);
				var resultObject = MicrosoftOnlineProvider.SetO365PasswordPolicy(domainName, o365Settings, pswSettings);
				Log.WriteEnd("'{0}' SetO365PasswordPolicy", ProviderSettings.ProviderName);
				return resultObject;
			}
			catch (Exception ex)
			{
				Log.WriteError($"'{ProviderSettings.ProviderName}' SetO365PasswordPolicy", ex);
				throw;
			}
		}
		#endregion
    }
}
