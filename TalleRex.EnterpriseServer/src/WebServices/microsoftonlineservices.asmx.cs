/*
 * Exposes Office 365, Azure, Skype Online, Microsoft Cloud Agreement and guest user operations as
 * one web service class, reachable as ASMX SOAP web methods and as WCF operations bound to HTTP
 * verbs by the WebGet and WebInvoke attributes. Each public method is a single statement that
 * forwards its arguments to a controller, either a static method or an instance reached through an
 * Inst property. It returns that controller's result unchanged or slightly reshaped. Because WCF
 * runs here with ASP.NET compatibility set to Required, the hosting configuration must enable that
 * mode or the service will not activate. The class declares no fields and keeps no state between
 * calls, so any order of operations is left to the controllers and callers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;

using TalleRex.EnterpriseServer;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.DNS;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using System.Web.Services.Protocols;
using System.ServiceModel.Web;
using System.ServiceModel;
using Microsoft.Web.Services3;
using System.ServiceModel.Activation;
using Microsoft.Exchange.ServiceStatus.TenantCommunications.Data;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.WebServices.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.EnterpriseServer.Base.AD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// Summary description for Microsoft Online Web Services
    /// </summary>
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [Microsoft.Web.Services3.Policy("ServerPolicy")]
    [ToolboxItem(false)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver/")]
    public class esMicrosoftOnlineServices : WebService
    {
        #region O365Server

        #region Policy
        /// <summary>
        /// Get CSP for current user
        /// </summary>
        /// <param name="userId">current user id</param>
        /// <returns>if user is CSP and it's active</returns>
        [WebMethod, OperationContract, WebGet]
        public CloudSolutionPartnerType GetCloudSolutionPartnerType(int userId)
        {
            // Returns the controller's CloudSolutionPartnerType for the given user id unchanged;
            // nothing is checked here, so an unknown or zero id gets whatever answer the
            // controller gives.
            return MicrosoftOnlineServicesController.GetCloudSolutionPartnerType(userId);
        }
        #endregion

        #region Organization
        /// <summary>
        /// Bound to HTTP GET, so over REST both the organization item id and the tenant Guid arrive
        /// as query string values and must parse into those types.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public BoolResult O365CustomerExist(int itemId, Guid tenantId)
        {
            // The BoolResult is returned whole, which keeps any error details next to the flag,
            // unlike CheckAdminCredentials further down, which reduces its result to a bare bool.
            return MicrosoftOnlineServicesController.O365CustomerExist(itemId, tenantId);
        }
        /// <summary>
        /// Bound to POST because the O365CreateCustomer profile is a complex object that travels in
        /// the request body rather than the query string.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public O365CustomerCreateResult O365CreateCustomer(int itemId, O365CreateCustomer profile)
        {
            // The organization item id and the profile go to the controller as received; callers
            // must read the returned creation result to learn whether the customer was made.
            return MicrosoftOnlineServicesController.O365CreateCustomer(itemId, profile);
        }
        /// <summary>
        /// The MethodAccess attribute names the SpaceExchangeServer area, the
        /// organization_settings_o365_settings setting and Manage access; no other method in this
        /// class carries such an attribute.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        [MethodAccess("SpaceExchangeServer", "organization_settings_o365_settings", TalleRex.Providers.Common.RoleAccessType.Manage)]
        public Providers.Common.ResultObject O365UpdateProfile(int itemId, Guid tenantId, O365Profile profile)
        {
            // Tenant id and profile are passed through unchanged, and the controller's plain
            // ResultObject is what the caller receives.
            return MicrosoftOnlineServicesController.O365UpdateProfile(itemId, tenantId, profile);
        }
        /// <summary>
        /// Read operation keyed by the organization item id together with the tenant Guid.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public ProfileResult O365GetProfileByTenantId(int itemId, Guid tenantId)
        {
            // The controller's ProfileResult is returned as is.
            return MicrosoftOnlineServicesController.O365GetProfileByTenantId(itemId, tenantId);
        }
        #endregion

        #region Domains
        /// <summary>
        /// POST endpoint that adds a local domain, identified by its domain id within the
        /// organization item, and returns the controller's domain info result.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public O365DomainInfoResult AddO365Domain(int itemId, int domainId)
        {
            // No lookup happens here; both ids are forwarded and the controller resolves them.
            return MicrosoftOnlineServicesController.AddO365Domain(itemId, domainId);
        }

        /// <summary>
        /// Although this changes a domain's type, it is bound to GET, so over REST the
        /// MosDomainTypes enum value is supplied in the query string.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public ResultObject ChangeO365DomainType(int itemId, int domainId, MosDomainTypes type)
        {
            // Item id, domain id and the new type are forwarded in the same order they are
            // declared.
            return MicrosoftOnlineServicesController.ChangeO365DomainType(itemId, domainId, type);
        }

        /// <summary>
        /// Returns a bare O365DomainInfo rather than a result wrapper such as AddO365Domain's
        /// O365DomainInfoResult.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public O365DomainInfo GetO365Domain(int itemId, int domainId)
        {
            // The controller's object is returned without inspection.
            return MicrosoftOnlineServicesController.GetO365Domain(itemId, domainId);
        }

        /// <summary>
        /// Returns the controller's list of DnsRecord objects for one domain of the organization.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<DnsRecord> GetO365DomainDnsRecords(int itemId, int domainId)
        {
            // The list comes back unchanged; its contents and ordering are set by the controller.
            return MicrosoftOnlineServicesController.GetO365DomainDnsRecords(itemId, domainId);
        }

        /// <summary>
        /// Returns the verification DNS data the controller builds for the domain.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public O365DomainVerificationDns GetO365DomainVerificationDns(int itemId, int domainId)
        {
            // Passes both ids through and returns the O365DomainVerificationDns object as
            // received.
            return MicrosoftOnlineServicesController.GetO365DomainVerificationDns(itemId, domainId);
        }

        /// <summary>
        /// Verification is started by a GET request, and its outcome is reported in the returned
        /// ResultObject.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public ResultObject VerifyO365Domain(int itemId, int domainId)
        {
            // The controller performs the verification; nothing is cached in this class.
            return MicrosoftOnlineServicesController.VerifyO365Domain(itemId, domainId);
        }

        #endregion

        #region User
        /// <summary>
        /// Bound to PATCH; syncStatus chooses whether the local account is switched to synchronise
        /// with Office 365 or switched off.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public IntResult SetUserSynchronizationWithO365(int itemId, int accountId, bool syncStatus)
        {
            // Goes through the Inst instance of Office365SyncController and appends two fixed
            // false arguments, so web callers cannot set those two options.
            return Office365SyncController.Inst.SetUserSynchronizationWithO365(itemId, accountId, syncStatus, false, false);
        }

        /// <summary>
        /// Recreates the remote account for one local account id and returns the controller's
        /// IntResult.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public IntResult RecreateO365Account(int itemId, int accountId)
        {
            // Both ids are forwarded as given.
            return MicrosoftOnlineServicesController.RecreateO365Account(itemId, accountId);
        }

        #endregion

        #region Api Client
        /// <summary>
        /// Credential regeneration is a state change bound to GET; the controller's ResultObject
        /// carries the outcome.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public ResultObject RegenerateO365ApiClientCredential(int itemId)
        {
            // Only the organization item id is needed; the controller finds the client to
            // regenerate from it.
            return MicrosoftOnlineServicesController.RegenerateO365ApiClientCredential(itemId);
        }

        /// <summary>
        /// Registers a new API client for the organization and returns the controller's
        /// registration result object.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public O365RegisterNewApiClientResult O365RegisterNewApiClient(int itemId)
        {
            // The result type is specific to registration, unlike the plain ResultObject from
            // regeneration above.
            return MicrosoftOnlineServicesController.O365RegisterNewApiClient(itemId);
        }
        #endregion

        #region Other
        /// <summary>
        /// DELETE endpoint that removes a domain, addressed by organization item id and domain id.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
        public Providers.Common.ResultObject RemoveO365Domain(int itemId, int domainId)
        {
            // Returns the controller's ResultObject, written with its Providers.Common namespace
            // prefix.
            return MicrosoftOnlineServicesController.RemoveO365Domain(itemId, domainId);
        }

        #endregion

        #region Old
        /// <summary>
        /// PATCH endpoint that forwards the new password string for one account unchanged to the
        /// controller.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public Providers.Common.ResultObject SetO365UserPassword(int itemId, int accountId, string password)
        {
            // Item id, account id and password are passed in declared order.
            return MicrosoftOnlineServicesController.SetO365UserPassword(itemId, accountId, password);
        }

        /// <summary>
        /// Takes a service id instead of an organization item id and returns the controller's
        /// IntResult.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public IntResult VerifyServiceSettings(int serviceId)
        {
            // The service id is forwarded unchanged.
            return MicrosoftOnlineServicesController.VerifyServiceSettings(serviceId);
        }

        /// <summary>
        /// Asks the controller to bring the organization's domain list in line with its Office 365
        /// domains.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public Providers.Common.ResultObject SyncOrgDomainsWithO365Domains(int itemId)
        {
            // The controller's ResultObject reports the outcome.
            return MicrosoftOnlineServicesController.SyncOrgDomainsWithO365Domains(itemId);
        }

        /// <summary>
        /// Returns a raw int rather than a bool or result object; what each value means is decided
        /// by the controller.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public int IsO365Domain(int itemId, int domainId)
        {
            // Both ids go through unchanged.
            return MicrosoftOnlineServicesController.IsO365Domain(itemId, domainId);
        }

        /// <summary>
        /// PATCH endpoint for a customer password, keyed by user principal name instead of an
        /// account id.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public Providers.Common.ResultObject SetO365CustomerPassword(int itemId, string upn, string password, bool isNewCustomer)
        {
            // Inserts string.Empty as the fourth controller argument, between password and
            // isNewCustomer, so web callers cannot supply that value.
            return MicrosoftOnlineServicesController.SetO365CustomerPassword(itemId, upn, password, string.Empty, isNewCustomer);
        }

        /// <summary>
        /// Sends the principal name and password to the controller to change the tenant's Azure
        /// admin.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public Providers.Common.ResultObject ChangeTenantAzureAdmin(int itemId, string upn, string password)
        {
            // The controller's ResultObject is returned unchanged.
            return MicrosoftOnlineServicesController.ChangeTenantAzureAdmin(itemId, upn, password);
        }
        #endregion
        #region AutoVerifyDomain
        /// <summary>
        /// Starts automatic verification of one domain through the controller.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public Providers.Common.ResultObject AutoVerifyO365Domain(int itemId, int domainId)
        {
            // Returns the controller's ResultObject as received.
            return MicrosoftOnlineServicesController.AutoVerifyO365Domain(itemId, domainId);
        }
        #endregion
        #region Offers
        /// <summary>
        /// The return type is written with its full namespace to select the Office365
        /// O365ContractsResult from the many imported namespaces.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ContractsResult GetResellerFreeContracts(int itemId)
        {
            // Only the organization item id is forwarded.
            return MicrosoftOnlineServicesController.GetResellerFreeContracts(itemId);
        }

        /// <summary>
        /// Parameterless read that returns the Azure offers array produced by
        /// AzureSubscriptionsController.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public AzureOffer[] GetAzureOffers()
        {
            // The array is returned as is; this class adds no filtering.
            return AzureSubscriptionsController.GetAzureOffers();
        }

        /// <summary>
        /// The public operation name GetAzureOfferById maps to the controller's GetAzureOffer; the
        /// offer id string passes through unchanged.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public AzureOffer GetAzureOfferById(string offerId)
        {
            // The single AzureOffer from the controller is returned unchanged.
            return AzureSubscriptionsController.GetAzureOffer(offerId);
        }

        /// <summary>
        /// offerIdBefore travels next to the edited offer, so the controller receives both the
        /// previous id and the new offer object in one call.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public ResultObject UpdateAzureOffer(AzureOffer offer, string offerIdBefore)
        {
            // Both values are forwarded in declared order.
            return AzureSubscriptionsController.UpdateAzureOffer(offer, offerIdBefore);
        }

        /// <summary>
        /// Bulk import: the whole O365Offer array arrives in the POST body and goes to the
        /// controller in one call.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public Providers.Common.ResultObject ImportO365Offers(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] offers)
        {
            // The controller's ResultObject covers the whole batch.
            return  MicrosoftOnlineServicesController.ImportO365Offers(offers);
        }

        /// <summary>
        /// Returns the controller's O365Offer array, with the type written fully qualified.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] GetO365Offers()
        {
            // No arguments are involved; the full set comes from the controller.
            return MicrosoftOnlineServicesController.GetO365Offers();
        }

        /// <summary>
        /// Returns the addons the controller finds for the given offer id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] GetO365OfferAddons(string offerId)
        {
            // The offer id string is forwarded unchanged.
            return MicrosoftOnlineServicesController.GetO365OfferAddons(offerId);
        }

        /// <summary>
        /// POST is used because the array of offer ids is sent in the request body.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public string[] ExcludeOfferAddonsAndNotAvailableIds(string[] offersIds)
        {
            // Returns the filtered id array produced by the controller.
            return MicrosoftOnlineServicesController.ExcludeOfferAddonsAndNotAvailableIds(offersIds);
        }

        /// <summary>
        /// Returns one offer object for the id, filled in by the controller together with its
        /// prerequisite offers.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferWithPrerequisiteOffers(string offerId)
        {
            // The controller builds the object; nothing is added here.
            return MicrosoftOnlineServicesController.GetO365OfferWithPrerequisiteOffers(offerId);
        }

        /// <summary>
        /// The public name GetO365OfferById maps to the controller's GetO365Offer.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferById(string offerId)
        {
            // The offer id is forwarded unchanged and the single offer is returned.
            return MicrosoftOnlineServicesController.GetO365Offer(offerId);
        }

        /// <summary>
        /// POST endpoint adding one offer object carried in the request body.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public Providers.Common.ResultObject AddO365Offer(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            // The controller's ResultObject reports the outcome.
            return MicrosoftOnlineServicesController.AddO365Offer(offer);
        }
        /// <summary>
        /// PATCH endpoint updating one offer object.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public Providers.Common.ResultObject UpdateO365Offer(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            // Appends a fixed true as the second controller argument, so web callers cannot turn
            // that option off.
            return MicrosoftOnlineServicesController.UpdateO365Offer(offer, true);
        }
        /// <summary>
        /// DELETE endpoint keyed by offer id string.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
        public Providers.Common.ResultObject DeleteO365Offer(string offerId)
        {
            // Returns the controller's ResultObject unchanged.
            return MicrosoftOnlineServicesController.DeleteO365Offer(offerId);
        }

        #endregion

        #region Licenses
        /// <summary>
        /// offerIdChain is one string passed through as is; how it is split or read is decided by
        /// Office365LicensesController.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public Providers.Common.ResultObject AddOrUpdateFullQuotaSubscriptionForAddon(int itemId, string offerIdChain, int quantity)
        {
            // Called statically on Office365LicensesController, while other license reads in this
            // region go through its Inst property.
            return Office365LicensesController.AddOrUpdateFullQuotaSubscriptionForAddon(itemId, offerIdChain, quantity);
        }

        /// <summary>
        /// Adds one license; isUserNew is forwarded so the controller knows whether the user was
        /// just created.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public Providers.Common.ResultObject AddO365LicenseToUser(O365UserLicense license, bool isUserNew)
        {
            // Static controller call; the ResultObject is returned unchanged.
            return Office365LicensesController.AddO365LicenseToUser(license, isUserNew);
        }

        /// <summary>
        /// Synchronous bulk assignment that receives the license, the target account ids and the
        /// acting user in the POST body.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public List<BulkAssignResultItem> AddO365LicenseToUsers(O365UserLicense license, List<int> accountIds, UserInfo selectedUser)
        {
            // Returns the controller's list of BulkAssignResultItem objects directly.
            return Office365LicensesController.AddO365LicenseToUsers(license, accountIds, selectedUser);
        }

        /// <summary>
        /// Task counterpart of the bulk assignment: it returns an int from the controller instead
        /// of per-account results.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public int RunAssignO365LicenseTask(int itemId, O365UserLicense license, int[] accountIds, UserInfo selectedUser)
        {
            // The account ids arrive as an array here, not a list as in AddO365LicenseToUsers.
            return Office365LicensesController.RunAssignO365LicenseTask(itemId, license, accountIds, selectedUser);
        }

        /// <summary>
        /// actionsData is an array of strings whose format is defined by the controller.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public int RunChangeO365ServicePlansTask(int itemId, string[] actionsData)
        {
            // Returns the controller's int for the started task.
            return Office365LicensesController.RunChangeO365ServicePlansTask(itemId, actionsData);
        }

        /// <summary>
        /// Starts a sync task for several accounts through Office365SyncController.Inst.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public int RunSyncUsersWithO365Task(int itemId, int[] accountIds, bool syncStatus)
        {
            // syncStatus applies to every account id in the array as passed to the controller.
            return Office365SyncController.Inst.RunSyncUsersWithO365Task(itemId,accountIds,syncStatus);
        }

        /// <summary>
        /// useExtraData and withFullOfferPath are forwarded as given, letting the caller choose how
        /// much the controller fills in.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<O365UserLicense> GetUserO365Licenses(int itemId, int accountId, bool useExtraData, bool withFullOfferPath)
        {
            // Returns the controller's list unchanged.
            return MicrosoftOnlineServicesController.GetUserO365Licenses(itemId, accountId, useExtraData, withFullOfferPath);
        }

        /// <summary>
        /// DELETE endpoint that removes one license by its id.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
        public ResultObject DeleteUserO365License(int itemId, int licenseId)
        {
            // Appends two fixed false arguments, so web callers cannot enable those controller
            // options.
            return Office365LicensesController.DeleteUserO365License(itemId, licenseId, false, false);
        }

        /// <summary>
        /// PATCH endpoint taking a full OrganizationUser plus the manager's account name.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public ResultObject UpdateO365UserAttributes(OrganizationUser orgUser, int itemId, int accountId, string managerAccountName)
        {
            // The user object comes before the ids, matching the controller's argument order.
            return MicrosoftOnlineServicesController.UpdateO365UserAttributes(orgUser, itemId, accountId, managerAccountName);
        }

        /// <summary>
        /// Updates only the mobile phone of one account, through Office365SyncController.Inst.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public ResultObject UpdateAzureADUserMobilePhone(int itemId, int accountId, string mobilePhone)
        {
            // The ResultObject from the sync controller is returned unchanged.
            return Office365SyncController.Inst.UpdateAzureADUserMobilePhone(itemId, accountId, mobilePhone);
        }

        /// <summary>
        /// Swaps licenses in one call: the license object to add and the id of the license to
        /// remove go together.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public ResultObject ChangeUserO365License(O365UserLicense licenseToAdd, int licenseToRemoveId)
        {
            // Static call on Office365LicensesController.
            return Office365LicensesController.ChangeUserO365License(licenseToAdd, licenseToRemoveId);
        }

        /// <summary>
        /// Returns nothing, so a caller gets no status object and learns of failure only through a
        /// fault.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public void StartSetFullQuotaTask(int packageId)
        {
            // The package id is forwarded unchanged.
            MicrosoftOnlineServicesController.StartSetFullQuotaTask(packageId);
        }

        /// <summary>
        /// PATCH endpoint taking the full list of licenses for one account.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public Providers.Common.ResultObject UpdateUserO365Licenses(int itemId, int accountId, List<O365UserLicense> licenses)
        {
            // The list goes to the controller as received.
            return MicrosoftOnlineServicesController.UpdateUserO365Licenses(itemId, accountId, licenses);
        }

        /// <summary>
        /// Sync of one account's licenses, started by GET.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public Providers.Common.ResultObject SyncUserO365Licenses(int itemId, int accountId)
        {
            // Appends a fixed false and a null, so web callers cannot supply those two controller
            // arguments.
            return Office365LicensesController.SyncUserO365Licenses(itemId, accountId, false, null);
        }

        /// <summary>
        /// Reads the locally stored licenses through Office365LicensesController.Inst.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public O365UserLicense[] GetLocalO365UserLicenses(int itemId, int accountId)
        {
            // Returns the controller's array unchanged.
            return Office365LicensesController.Inst.GetLocalO365UserLicenses(itemId, accountId);
        }

        /// <summary>
        /// Reads licenses from the remote side for an account id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public O365UserLicense[] GetRemoteO365UserLicenses(int itemId, int accountId)
        {
            // Uses the accountId overload of GetRemoteO365UserLicenses.
            return Office365LicensesController.Inst.GetRemoteO365UserLicenses(itemId, accountId);
        }

        /// <summary>
        /// Needs its own name because ASMX and WCF expose operations by name, so it cannot share
        /// one with the accountId version above.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public O365UserLicense[] GetRemoteO365UserLicensesByUpn(int itemId, string userPrincipalName)
        {
            // Passing a string selects the controller's user principal name overload of
            // GetRemoteO365UserLicenses.
            return Office365LicensesController.Inst.GetRemoteO365UserLicenses(itemId, userPrincipalName);
        }
        #endregion

        #region R

        /// <summary>
        /// Returns nothing, so callers see failure only as a fault.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public void SetUserO365Roles(int itemId, int accountId, O365UserRoles roles)
        {
            // The roles object is forwarded unchanged with both ids.
            MicrosoftOnlineServicesController.SetUserO365Roles(itemId, accountId, roles);
        }

        /// <summary>
        /// Returns the roles object the controller builds for the account.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public O365UserRoles GetUserO365Roles(int itemId, int accountId)
        {
            // Both ids are forwarded unchanged.
            return MicrosoftOnlineServicesController.GetUserO365Roles(itemId, accountId);
        }

        /// <summary>
        /// Sync variant returning a result wrapper rather than the bare roles object.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public O365UserRolesResult SyncUserO365Roles(int itemId, int accountId)
        {
            // The O365UserRolesResult comes straight from the controller.
            return MicrosoftOnlineServicesController.SyncUserO365Roles(itemId, accountId);
        }

        #endregion

        #region Organization -> Entrerprise Syncrchonization
        /// <summary>
        /// Returns the controller's list of ExchangeAccount candidates for import.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<ExchangeAccount> GetO365UsersForImport(int itemId)
        {
            // Only the organization item id is forwarded.
            return MicrosoftOnlineServicesController.GetO365UsersForImport(itemId);
        }

        /// <summary>
        /// tenantId is a string here, unlike the Guid taken by O365CustomerExist and
        /// O365UpdateProfile.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<string> GetO365Users(int itemId, string tenantId)
        {
            // Returns the controller's list of strings unchanged.
            return MicrosoftOnlineServicesController.GetO365Users(itemId, tenantId);
        }

        /// <summary>
        /// Group candidates come from Office365SyncController.Inst rather than the static
        /// controller used for users.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<OrganizationSecurityGroup> GetO365GroupsForImport(int itemId)
        {
            // The list is returned as received.
            return Office365SyncController.Inst.GetO365GroupsForImport(itemId);
        }

        /// <summary>
        /// Synchronous user import returning an IntResult.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public IntResult ImportO365Users(int itemId, List<ExchangeAccount> accounts, int locationId, int serviceLevelId, UserInfo selectedUser)
        {
            // Accounts, location, service level and acting user are forwarded in declared order.
            return MicrosoftOnlineServicesController.ImportO365Users(itemId, accounts, locationId, serviceLevelId, selectedUser);
        }

        /// <summary>
        /// Task variant of ImportO365Users with the same parameters, returning an int instead of an
        /// IntResult.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public int RunImportAADUsersTask(int itemId, List<ExchangeAccount> accounts, int locationId, int serviceLevelId, UserInfo selectedUser)
        {
            // All five arguments are passed through unchanged.
            return MicrosoftOnlineServicesController.RunImportAADUsersTask(itemId, accounts, locationId, serviceLevelId, selectedUser);
        }

        /// <summary>
        /// Group import takes ExchangeAccount objects, the same type used for user imports.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public IntResult ImportO365Groups(int itemId, List<ExchangeAccount> accounts, int locationId)
        {
            // Goes through Office365SyncController.Inst.
            return Office365SyncController.Inst.ImportO365Groups(itemId, accounts, locationId);
        }

        /// <summary>
        /// POST endpoint carrying the list of users to delete in the body.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public ResultObject SyncGroupWithO365(int itemId, int accountId, List<ExchangeAccount> usersToDelete)
        {
            // Appends a fixed false as the fourth controller argument.
            return MicrosoftOnlineServicesController.SyncGroupWithO365(itemId, accountId, usersToDelete, false);
        }

        /// <summary>
        /// Reverse of SyncGroupWithO365, started by GET with only the two ids.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public ResultObject UnSyncGroupWithO365(int itemId, int accountId)
        {
            // Returns the controller's ResultObject unchanged.
            return MicrosoftOnlineServicesController.UnSyncGroupWithO365(itemId, accountId);
        }

        /// <summary>
        /// The parameter name says null is accepted for domainsForImportOrNull; the value goes to
        /// the controller untouched.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public ResultObject SyncDomainsWithAAD(int itemId, string[] domainsForImportOrNull)
        {
            // Reaches the controller through Singleton<Office365SyncController>.Inst written in
            // full, where other methods write Office365SyncController.Inst.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<Office365SyncController>.Inst.SyncDomainsWithAAD(itemId, domainsForImportOrNull);
        }

        #endregion

        #region Offer aditional settings
        /// <summary>
        /// Returns the controller's references for one offer id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<Office365OfferReference> GetOfferReferences(string offerId)
        {
            // The offer id string is forwarded unchanged.
            return MicrosoftOnlineServicesController.GetOfferReferences(offerId);
        }

        /// <summary>
        /// POST endpoint that adds a list of reference strings to one offer.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public ResultObject AddOfferReferences(string offerId, List<string> references)
        {
            // Returns the controller's ResultObject.
            return MicrosoftOnlineServicesController.AddOfferReferences(offerId, references);
        }

        /// <summary>
        /// Returns nothing; the change is started by a GET request.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public void UnsetFullQuotaSubscriptions(int itemId)
        {
            // Only the organization item id is forwarded.
            MicrosoftOnlineServicesController.UnsetFullQuotaSubscriptions(itemId);
        }

        /// <summary>
        /// PATCH counterpart of UnsetFullQuotaSubscriptions with the same single argument.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public void SetFullQuotaSubscriptions(int itemId)
        {
            // Returns nothing, so failures reach the caller only as faults.
            MicrosoftOnlineServicesController.SetFullQuotaSubscriptions(itemId);
        }

        /// <summary>
        /// Parameterless read of every resource group the controller returns.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<O365ResourceGroup> GetAllO365ResourceGroups()
        {
            // The list is returned as is.
            return MicrosoftOnlineServicesController.GetAllO365ResourceGroups();
        }

        /// <summary>
        /// Returns the controller's resource groups tied to one offer.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<O365ResourceGroup> GetO365OfferResourceGroups(string offerId)
        {
            // Offer id forwarded unchanged.
            return MicrosoftOnlineServicesController.GetO365OfferResourceGroups(offerId);
        }

        /// <summary>
        /// POST endpoint saving a list of resource groups for one offer.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public void SaveO365ResourceGroups(string offerId, List<O365ResourceGroup> groups)
        {
            // Returns nothing to the caller.
            MicrosoftOnlineServicesController.SaveO365ResourceGroups(offerId, groups);
        }

        /// <summary>
        /// POST because the list of offer ids travels in the body.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public bool CheckMosOfferResourceGroup(string resourceGroup, List<string> offerIds)
        {
            // Returns the controller's bool unchanged.
            return MicrosoftOnlineServicesController.CheckMosOfferResourceGroup(resourceGroup, offerIds);
        }
        #endregion

        #region Office 365 statistic
        /// <summary>
        /// Returns the controller's O365Health object for the organization.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public O365Health GetHealth(int itemId)
        {
            // Only the item id is forwarded.
            return MicrosoftOnlineServicesController.GetHealth(itemId);
        }

        /// <summary>
        /// The Incident type comes from the
        /// Microsoft.Exchange.ServiceStatus.TenantCommunications.Data namespace.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public Incident GetIncidentMessages(int itemId, string incidentId)
        {
            // The incident id string is forwarded unchanged.
            return MicrosoftOnlineServicesController.GetIncidentMessages(itemId, incidentId);
        }

        /// <summary>
        /// License statistics for one organization.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public O365LicenseStatistics GetO365LicenseStatistics(int itemId)
        {
            // Appends a fixed true as the second controller argument.
            return MicrosoftOnlineServicesController.GetO365LicenseStatistics(itemId, true);
        }
        #endregion

        #region One Drive for Business
        /// <summary>
        /// POST because the array of user principal names travels in the body.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public List<O365OneDriveInfo> GetO365OneDrivesInfo(int itemId, string[] usersPrincipalNames)
        {
            // Returns the controller's list unchanged.
            return MicrosoftOnlineServicesController.GetO365OneDrivesInfo(itemId, usersPrincipalNames);
        }

        /// <summary>
        /// Reads OneDrive info for one user principal name, with the item id named
        /// organizationItemId.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public OneDriveInfo GetOneDriveInfo(int organizationItemId, string userPrincipalName)
        {
            // Both arguments pass through unchanged.
            return MicrosoftOnlineServicesController.GetOneDriveInfo(organizationItemId, userPrincipalName);
        }
        #endregion

        #region Partner Center
        /// <summary>
        /// Takes a service id, and the return type is written with its
        /// Providers.MicrosoftOnlineServices prefix.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo(int serviceId)
        {
            // The expiry info object comes straight from the controller.
            return MicrosoftOnlineServicesController.GetPartnerPasswordExpiryInfo(serviceId);
        }
        /// <summary>
        /// Takes no arguments and returns the controller's bool.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public bool VerifyRefreshToken()
        {
            // Nothing is passed, so the controller decides which token to check.
            return MicrosoftOnlineServicesController.VerifyRefreshToken();
        }

        /// <summary>
        /// Keyed by package id rather than organization item id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public PartnerBillingProfile GetPartnerBillingProfile(int packageId)
        {
            // Returns the controller's PartnerBillingProfile unchanged.
            return MicrosoftOnlineServicesController.GetPartnerBillingProfile(packageId);
        }


        /// <summary>
        /// Returns whether the given principal name has a mailbox, as the controller reports.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public bool O365UserHasMailbox(int itemId, string userPrincipalName)
        {
            // Both arguments are forwarded unchanged.
            return MicrosoftOnlineServicesController.O365UserHasMailbox(itemId, userPrincipalName);
        }

        #endregion

        #region Azure Subscriptions
        /// <summary>
        /// Returns the controller's array of existing subscriptions for the organization.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public MosSubscription[] GetExistingAzureSubscriptions(int itemId)
        {
            // Only the item id is forwarded.
            return AzureSubscriptionsController.GetExistingAzureSubscriptions(itemId);
        }

        /// <summary>
        /// One operation for both adding and attaching: offer id, user id and subscription id are
        /// all forwarded together.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public ResultObject AddOrAttachAzureSubscription(int itemId, string azureOfferId, int userId, string subscriptionId)
        {
            // The controller's ResultObject reports the outcome.
            return AzureSubscriptionsController.AddOrAttachAzureSubscription(itemId, azureOfferId, userId, subscriptionId);
        }

        /// <summary>
        /// Suspension is started by GET with only the organization item id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public ResultObject SuspendAzureSubscription(int itemId)
        {
            // Returns the controller's ResultObject unchanged.
            return AzureSubscriptionsController.SuspendAzureSubscription(itemId);
        }

        /// <summary>
        /// Returns the controller's Subscription object for the organization.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public Subscription GetCustomerAzureSubscription(int itemId)
        {

            // Only the item id is forwarded.
            return AzureSubscriptionsController.GetCustomerAzureSubscription(itemId);
        }

        /// <summary>
        /// PATCH endpoint renaming the subscription; returns nothing.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public void UpdateAzureSubscriptionFriendlyName(int itemId, string newFriendlyName)
        {
            // The new name string is forwarded unchanged.
            AzureSubscriptionsController.UpdateAzureSubscriptionFriendlyName(itemId, newFriendlyName);
        }

        #region AzureActiveDirectory
        /// <summary>
        /// Returns the controller's AzureResource for the organization's AD domain service.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public AzureResource GetAzureADDomainService(int itemId)
        {
            // Only the item id is forwarded.
            return AzureSubscriptionsController.GetAzureADDomainService(itemId);
        }

        /// <summary>
        /// DELETE endpoint whose flag chooses whether the virtual network and resource group are
        /// removed too.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
        public ResultObject RemoveAzureADDomainService(int itemId, bool removeVirtualNetwotkAndResourceGroup)
        {
            // Both arguments are forwarded in declared order.
            return AzureSubscriptionsController.RemoveAzureADDomainService(itemId, removeVirtualNetwotkAndResourceGroup);
        }

        /// <summary>
        /// Returns the locations the controller offers for the domain service.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public AzureLocation[] GetAzureDomainServiceLocations(int itemId)
        {
            // Only the item id is forwarded.
            return AzureSubscriptionsController.GetAzureDomainServiceLocations(itemId);
        }

        /// <summary>
        /// General location lookup filtered by resource provider namespace and resource type name.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public AzureLocation[] GetAzureLocations(int itemId, string providerNameSpace, string resourceTypeName)
        {
            // All three arguments pass through unchanged.
            return AzureSubscriptionsController.GetAzureLocations(itemId, providerNameSpace, resourceTypeName);
        }

        /// <summary>
        /// The return type is written fully qualified to select the AzureRM AzureResourceGroup.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[] GetAzureResourceGroups(int itemId)
        {
            // Returns the controller's array unchanged.
            return AzureSubscriptionsController.GetAzureResourceGroups(itemId);
        }

        /// <summary>
        /// Lists virtual networks inside one named resource group.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[] GetAzureVirtualNetworks(int itemId, string resourceGroupName)
        {
            // Both arguments are forwarded unchanged.
            return AzureSubscriptionsController.GetAzureVirtualNetworks(itemId, resourceGroupName);
        }

        /// <summary>
        /// Starts a create task over GET, so all eight strings arrive as query string values.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public int RunAzureADDomainServiceCreateTask(int itemId, string azureLocation, string managedDomain
            , string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace
            , string domainServiceSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            // Forwards the nine arguments in declared order and returns the controller's int.
            return AzureSubscriptionsController.RunAzureADDomainServiceCreateTask(
                itemId
                , azureLocation
                , managedDomain
                , resourceGroupName
                , virtualNetworkName
                , virtualNetworkAddressSpace
                , domainServiceSubnetName
                , domainServiceSubnetAddressRange
                , workloadSubnetAddressRange);
        }

        /// <summary>
        /// Remove task counterpart with its own flag for the virtual network and resource group.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public int RunAzureADDomainServiceRemoveTask(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup)
        {
            // Returns the controller's int.
            return AzureSubscriptionsController.RunAzureADDomainServiceRemoveTask(itemId, managedDomain, removeVirtualNetwotkAndResourceGroup);
        }

        /// <summary>
        /// Keyed only by account id and object id, with no organization item id.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId)
        {
            // Returns nothing to the caller.
            MicrosoftOnlineServicesController.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);
        }
        #endregion
        #region Security Policy
        /// <summary>
        /// Reads a security policy for one subscription and tenant.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public SecurityPolicy GetSecurityPolicy(int itemId, string subscriptionId, string tenantId)
        {
            // All three arguments pass through unchanged.
            return MicrosoftOnlineServicesController.GetSecurityPolicy(itemId, subscriptionId, tenantId);
        }

        /// <summary>
        /// The public name drops the word Subscription used by the controller method it calls.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public void UpdateSecurityPolicySecurityContactEmails(int itemId, string subscriptionId, List<string> securityEmails, string tenantId)
        {
            // The email list and tenant id are forwarded in declared order.
            MicrosoftOnlineServicesController.UpdateSubscriptionSecurityPolicySecurityContactEmails(itemId, subscriptionId, securityEmails, tenantId);
        }

        /// <summary>
        /// Returns the controller's bool for the given role name.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public bool IsAssignApiAppWithRoleToSubscription(int itemId, string role)
        {
            // Both arguments are forwarded unchanged.
            return MicrosoftOnlineServicesController.IsAssignApiAppWithRoleToSubscription(itemId, role);
        }
        #endregion

        /// <summary>
        /// PATCH endpoint that enables or disables one account according to the enabled flag.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public void SetO365UserEnabling(int itemId, int accountId, bool enabled)
        {
            // Returns nothing, so failures reach the caller only as faults.
            MicrosoftOnlineServicesController.SetO365UserEnabling(itemId, accountId, enabled);
        }

        #region Usage Report
        /// <summary>
        /// The operation name repeats the controller's name GetAzureRateCadrMetersPaged exactly, so
        /// renaming one without the other breaks the call.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public MetersPaged GetAzureRateCadrMetersPaged(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn)
        {
            // Paging values are forwarded as maximumRows then startRowIndex, matching the declared
            // order.
            return AzureSubscriptionsController.GetAzureRateCadrMetersPaged(filterColumn, filterValue, filterAdditionalExpression, maximumRows, startRowIndex, sortColumn);
        }

        /// <summary>
        /// Meter id is a long, wider than the int ids used elsewhere.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public Rate[] GetAzureRateCardMeteRates(long meterId)
        {
            // Returns the controller's Rate array unchanged.
            return AzureSubscriptionsController.GetAzureRateCardMeteRates(meterId);
        }

        /// <summary>
        /// Parameterless read of all rate cards from the controller.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public RateCard[] GetAzureRateCards()
        {
            // The array is returned as is.
            return AzureSubscriptionsController.GetAzureRateCards();
        }

        /// <summary>
        /// POST because the resourceGroups array travels in the body; the return type is written
        /// fully qualified.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public TalleRex.EnterpriseServer.Base.Azure.BurnRateData GetAzureBurnRateData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups)
        {
            // Appends a fixed false as the seventh controller argument, so web callers cannot set
            // it.
            return AzureChartsController.GetAzureBurnRateData(organizationItemId, billingYear, billingMonth, currentDay, isSystemLevelMode, resourceGroups, false);
        }

        /// <summary>
        /// Takes a single resourceGroup and resourceCategory alongside the resourceGroups array.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public AzureResourcesDataChart GetAzureCostByResourcesData(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups)
        {
            // Unlike the burn rate call, no fixed flag is appended here.
            return AzureChartsController.GetAzureCostByResourcesData(organizationItemId, billingYear, billingMonth, currentDay, resourceCategory, resourceGroup, isSystemLevelMode, resourceGroups);
        }

        /// <summary>
        /// PATCH endpoint storing a minimum billing date for a package.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public void SetMinAzureBillingDate(int packageId, DateTime minAzureBillingDate)
        {
            // Returns nothing to the caller.
            AzureSubscriptionsController.SetMinAzureBillingDate(packageId, minAzureBillingDate);
        }

        /// <summary>
        /// Returns nothing; directory and file name strings are handed to the controller together
        /// with the billing period.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public void GenerateConsumptionReportFile(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat)
        {
            // All seven arguments are forwarded in declared order.
            AzureSubscriptionsController.GenerateConsumptionReportFile(itemId, packageId, directory, file, billingYear, billingMonth, isAdminFormat);
        }

        /// <summary>
        /// Same inputs as GenerateConsumptionReportFile minus directory and file, returning the
        /// report bytes instead.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public byte[] GenerateConsumptionReportData(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
        {
            // The byte array comes straight from the controller.
            return AzureSubscriptionsController.GenerateConsumptionReportData(itemId, packageId, billingYear, billingMonth, isAdminFormat);
        }

        /// <summary>
        /// System wide read with no organization id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public PerDayStackData GetAzurePerDayPerOrganizationData(int billingYear, int billingMonth, int currentDay)
        {
            // Appends a fixed false as the fourth controller argument.
            return AzureChartsController.GetAzurePerDayPerOrganizationData(billingYear, billingMonth, currentDay, false);
        }

        /// <summary>
        /// POST because the resourceGroups array travels in the body.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public PerDayStackData GetAzurePerDayPerResourceData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups)
        {
            // Appends a fixed false as the seventh controller argument.
            return AzureChartsController.GetAzurePerDayPerResourceData(organizationItemId, billingYear, billingMonth, currentDay, isAdminReport, resourceGroups, false);
        }

        /// <summary>
        /// The organization item id comes last here, after the billing year and month.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, int organizationItemId)
        {
            // Arguments are forwarded in that same order.
            return AzureSubscriptionsController.GetAzureConsumedReport(billingYear, billingMonth, organizationItemId);
        }

        #endregion

        /// <summary>
        /// Budget sync started by GET with only the item id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public ResultObject SyncAzureCustomerBudget(int itemId)
        {
            // Returns the controller's ResultObject.
            return AzureSubscriptionsController.SyncAzureCustomerBudget(itemId);
        }
        #endregion

        /// <summary>
        /// Check Azure product upgrade eligibility
        /// </summary>
        /// <param name="itemId">organization id</param>
        [WebMethod, OperationContract, WebGet]
        public AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility(int itemId)
        {
            // Returns the controller's eligibility object unchanged.
            return AzureSubscriptionsController.CheckAzureProductUpgradeEligibility(itemId);
        }

        /// <summary>
        /// Run transition Azure account to Azure Plan back task
        /// </summary>
        /// <param name="itemId">organization id</param>
        /// <returns>Schedule Job Id</returns>
        [WebMethod, OperationContract, WebGet]
        public int RunAzureTransitionToAzurePlanTask(int itemId)
        {
            // Only the item id is passed; the controller schedules the job.
            return AzureSubscriptionsController.RunAzureTransitionToAzurePlanTask(itemId);
        }

        /// <summary>
        /// Get Azure Utilization Records last time
        /// </summary>
        /// <returns>Datetime or null</returns>
        [WebMethod, OperationContract, WebGet]
        public DateTime? GetAzureUtilizationRecordsLastTime(int itemId)
        {
            // A null result is passed through to the caller as is.
            return AzureSubscriptionsController.GetAzureUtilizationRecordsLastTime(itemId);
        }

        /// <summary>
        /// Is the subscription is Azure Plan
        /// </summary>
        /// <returns>true or false</returns>
        [WebMethod, OperationContract, WebGet]
        public bool SubscriptionIsAzurePlan(int itemId, string subscriptionId)
        {
            // Both arguments are forwarded unchanged.
            return AzureSubscriptionsController.SubscriptionIsAzurePlan(itemId, subscriptionId);
        }

        /// <summary>
        /// Return Azure Plan Id or null
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public string GetAzurePlanSubscription(int itemId)
        {
            // The controller's string, or its null, is returned unchanged.
            return AzureSubscriptionsController.GetAzurePlanSubscription(itemId);
        }

        /// <summary>
        /// Get demo pdf document
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public byte[] GetDemoPdfDocument()
        {
            // Takes no arguments and returns the controller's bytes.
            return AzureSubscriptionsController.GetDemoPdfDocument();
        }

        #endregion

        #region MicrosoftOnlineServices.asmx

        /// <summary>
        /// Reduces the controller's result to its IsSuccess flag, so callers lose any error details
        /// it carried.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public bool CheckAdminCredentials(int itemId)
        {
            // Only IsSuccess is read from the result.
            return MicrosoftOnlineServicesController.CheckAdminCredentials(itemId).IsSuccess;
        }

        /// <summary>
        /// Returns the controller's ResultObject for the local only cleanup.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public Providers.Common.ResultObject CleanUpO365LocalOnly(int itemId)
        {
            // Only the item id is forwarded.
            return MicrosoftOnlineServicesController.CleanUpO365LocalOnly(itemId);
        }

        /// <summary>
        /// Synchronous license changes; actionsData strings use the format the controller expects.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public ChangeO365LicenseResultObject[] ChangeO365UsersLicenses(string[] actionsData, UserInfo selectedUser)
        {
            // ToArray turns the controller's sequence into the array this method declares.
            return Office365LicensesController.Inst.ChangeO365UsersLicenses(actionsData, selectedUser).ToArray();
        }

        /// <summary>
        /// Task variant of ChangeO365UsersLicenses, taking an extra organization item id and
        /// returning an int.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public int RunChangeO365LicensesTask(int itemId, string[] actionsData, UserInfo selectedUser)
        {
            // Goes through Office365LicensesController.Inst.
            return Office365LicensesController.Inst.RunChangeO365LicensesTask(itemId, actionsData, selectedUser);
        }

        /// <summary>
        /// Takes only actionsData; no acting user is passed.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public ChangeO365LicenseResultObject[] ChangeO365UsersServicePlans(string[] actionsData)
        {
            // Passes a fixed 0 as the second controller argument, then converts the result with
            // ToArray.
            return Office365LicensesController.Inst.ChangeO365UsersServicePlans(actionsData, 0).ToArray();
        }

        /// <summary>
        /// Shares one controller method with IsExistsMsolServiceProperties, passing 0 where that
        /// one passes its serviceId.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public bool IsExistsMsolServicesProperties()
        {
            // The 0 is fixed, so callers cannot pick a service through this operation.
            return MicrosoftOnlineServicesController.IsExistsMsolServicesProperties(0);
        }

        /// <summary>
        /// Variant taking the service id from the caller.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public bool IsExistsMsolServiceProperties(int serviceId)
        {
            // Forwards serviceId unchanged.
            return MicrosoftOnlineServicesController.IsExistsMsolServicesProperties(serviceId);
        }

        /// <summary>
        /// DELETE endpoint with no arguments; returns nothing.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
        public void DeleteMsolServicesProperties()
        {
            // The controller decides which properties are deleted.
            MicrosoftOnlineServicesController.DeleteMsolServicesProperties();
        }

        /// <summary>
        /// Get all MSOL services
        /// </summary>
        /// <param name="userId">current user id</param>
        /// <returns>all MSOL services</returns>
        [WebMethod, OperationContract, WebGet]
        public ServiceInfo[] GetAllMsolServices(int userId)
        {
            // Returns the controller's ServiceInfo array for the given user id.
            return MicrosoftOnlineServicesController.GetAllMsolServices(userId);
        }
        #endregion

        #region Skype4BOnline.asmx

        /// <summary>
        /// planItemId is nullable, so callers may omit it while still giving accountId and planId.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public Providers.Common.BoolResult SetSkypeOnlineUserPlan(int itemId, int? planItemId, int accountId, int planId)
        {
            // All four values go through SkypeOnlineController.Inst in declared order.
            return SkypeOnlineController.Inst.SetSkypeOnlineUserPlan(itemId, planItemId, accountId, planId);
        }

        /// <summary>
        /// PATCH endpoint applying a plan object as one account's general settings.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public Providers.Common.BoolResult SetSkypeOnlineUserGeneralSettings(int itemId, int accountId, SkypeOnlineUserPlan plan)
        {
            // Returns the controller's BoolResult unchanged.
            return SkypeOnlineController.Inst.SetSkypeOnlineUserGeneralSettings(itemId, accountId, plan);
        }

        /// <summary>
        /// Reads one plan by item id and plan id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public SkypeOnlineUserPlan GetSkypeOnlineUserPlan(int itemID, int planId)
        {
            // The plan object comes straight from the controller.
            return SkypeOnlineController.Inst.GetSkypeOnlineUserPlan(itemID, planId);
        }

        /// <summary>
        /// POST endpoint adding a plan and returning an int from the controller.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public int AddSkypeOnlineUserPlan(int itemID, SkypeOnlineUserPlan plan)
        {
            // Both arguments are forwarded unchanged.
            return SkypeOnlineController.Inst.AddSkypeOnlineUserPlan(itemID, plan);
        }

        /// <summary>
        /// PATCH endpoint updating a plan; returns an int as the add operation does.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public int UpdateSkypeOnlineUserPlan(int itemID, SkypeOnlineUserPlan plan)
        {
            // The plan object is forwarded as received.
            return SkypeOnlineController.Inst.UpdateSkypeOnlineUserPlan(itemID, plan);
        }

        /// <summary>
        /// DELETE by plan id, returning the controller's int.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
        public int DeleteSkypeOnlineUserPlan(int itemID, int planId)
        {
            // Both ids pass through unchanged.
            return SkypeOnlineController.Inst.DeleteSkypeOnlineUserPlan(itemID, planId);
        }

        /// <summary>
        /// Unpaged read that still returns the paged result type.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public SkypeOnlineUsersPagedResult GetSkypeOnlineUsers(int itemId)
        {
            // Only the item id is forwarded.
            return SkypeOnlineController.Inst.GetSkypeOnlineUsers(itemId);
        }

        /// <summary>
        /// Sorting and paging values are forwarded in declared order: column, direction, start row,
        /// count.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public SkypeOnlineUsersPagedResult GetSkypeOnlineUsersPaged(int itemId, string sortColumn, string sortDirection, int startRow, int count)
        {
            // Returns the controller's paged result unchanged.
            return SkypeOnlineController.Inst.GetSkypeOnlineUsersPaged(itemId, sortColumn, sortDirection, startRow, count);
        }

        /// <summary>
        /// Reads one account's Skype Online settings.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(int itemId, int accountId)
        {
            // Both ids pass through unchanged.
            return SkypeOnlineController.Inst.GetSkypeOnlineUserGeneralSettings(itemId, accountId);
        }

        /// <summary>
        /// Returns the controller's list of plans for the organization.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<SkypeOnlineUserPlan> GetSkypeOnlineUserPlans(int itemId)
        {
            // The list is returned as received.
            return SkypeOnlineController.Inst.GetSkypeOnlineUserPlans(itemId);
        }

        /// <summary>
        /// Keyed by account id only, with no organization item id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public SkypeOnlineUserPlan GetSkypeOnlineUserPlanByAccountId(int accountId)
        {
            // Returns the plan the controller finds for that account.
            return SkypeOnlineController.Inst.GetSkypeOnlineUserPlanByAccountId(accountId);
        }

        /// <summary>
        /// The public name GetSkypeOnlinePolicyList maps to the controller's GetPolicyList.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public string[] GetSkypeOnlinePolicyList(int itemId, LyncPolicyType type, string name)
        {
            // Policy type and name filter are forwarded unchanged.
            return SkypeOnlineController.Inst.GetPolicyList(itemId, type, name);
        }

        /// <summary>
        /// PATCH endpoint making one plan the organization default.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public int SetOrganizationDefaultSkypeOnlineUserPlan(int itemId, int planId)
        {
            // Returns the controller's int.
            return SkypeOnlineController.Inst.SetOrganizationDefaultSkypeOnlineUserPlan(itemId, planId);
        }

        /// <summary>
        /// Lists the accounts the controller reports as using a given plan.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<SkypeOnlineUser> GetSkypeOnlineUsersByPlanId(int itemId, int planId)
        {
            // Both ids pass through unchanged.
            return SkypeOnlineController.Inst.GetSkypeOnlineUsersByPlanId(itemId, planId);
        }

        /// <summary>
        /// POST endpoint whose bool comes from the controller deciding whether a plan needed
        /// assigning.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public bool AssignSkypeOnlineUserPlanIfNeed(string offerId, int itemId, int accountId, UserInfo selectedUser)
        {
            // The offer id leads the argument list here, as it does in the controller call.
            return SkypeOnlineController.Inst.AssignSkypeOnlineUserPlanIfNeed(offerId, itemId, accountId, selectedUser);
        }

        /// <summary>
        /// Reads the tenant's federation settings.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public TenantFederationSettings GetFederationSettings(int itemId)
        {
            // Only the item id is forwarded.
            return SkypeOnlineController.Inst.GetFederationSettings(itemId);
        }

        /// <summary>
        /// PATCH endpoint that returns the settings object produced by the controller.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public TenantFederationSettings SetFederationSettings(int itemId, TenantFederationSettings federationSettings)
        {
            // The caller's settings object is forwarded unchanged.
            return SkypeOnlineController.Inst.SetFederationSettings(itemId, federationSettings);
        }

        /// <summary>
        /// Changing the access type returns the controller's FederationDomain array.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public FederationDomain[] SetFederationExternalAccessType(int itemId, FederationExternalAccessType accessType)
        {
            // Both arguments pass through unchanged.
            return SkypeOnlineController.Inst.SetFederationExternalAccessType(itemId, accessType);
        }

        /// <summary>
        /// Returns nothing; the flag is forwarded as given.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public void SetFederationAllowPublicUsers(int itemId, bool allowPublicUsers)
        {
            // Goes through SkypeOnlineController.Inst like the other federation calls.
            SkypeOnlineController.Inst.SetFederationAllowPublicUsers(itemId, allowPublicUsers);
        }

        /// <summary>
        /// The public name adds SkypeOnline to the controller's GetFederationDomains.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public FederationDomain[] GetSkypeOnlineFederationDomains(int itemId)
        {
            // Returns the controller's array unchanged.
            return SkypeOnlineController.Inst.GetFederationDomains(itemId);
        }

        /// <summary>
        /// POST endpoint adding a domain by name and returning the controller's FederationDomain
        /// array.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public FederationDomain[] AddSkypeOnlineFederationDomain(int itemId, string domainName)
        {
            // Maps to the controller's AddFederationDomain.
            return SkypeOnlineController.Inst.AddFederationDomain(itemId, domainName);
        }

        /// <summary>
        /// DELETE endpoint that takes a full FederationDomain object rather than a name.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
        public FederationDomain[] RemoveSkypeOnlineFederationDomain(int itemId, FederationDomain domain)
        {
            // Maps to the controller's RemoveFederationDomain.
            return SkypeOnlineController.Inst.RemoveFederationDomain(itemId, domain);
        }

        /// <summary>
        /// Changes a domain over GET, with old name, new name and DomainStatus all given in the
        /// request.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public FederationDomain[] ChangeFederationDomain(int itemId, string domainOld, string domainNew, DomainStatus status)
        {
            // Returns the controller's FederationDomain array.
            return SkypeOnlineController.Inst.ChangeFederationDomain(itemId, domainOld, domainNew, status);
        }
        #endregion

        #region Webservices
        /// <summary>
        /// Keyed by domain name and record type only, with no organization item id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public DnsRecord GetOffice365DomainDnsRecord(string domain, DnsRecordType dnsRecordType)
        {
            // The public name maps to GetDnsRecord on Office365DomainsController.Inst.
            return Office365DomainsController.Inst.GetDnsRecord(domain, dnsRecordType);
        }
        #endregion

        #region Azure portal access

        /// <summary>
        /// Assign required roles if not exists on Primary domain
        /// </summary>

        [WebMethod, OperationContract, WebGet]
        public void AssignRequiredRolesIfNotExists(int itemId)
        {
            // Appends a fixed true as the second controller argument, so web callers cannot set
            // it.
            AzureSubscriptionsController.AssignRequiredRolesIfNotExists(itemId, true);
        }

        /// <summary>
        /// Assign azure role to user
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public void AssignAzureRoleToUser(int itemId, string userPrincipalName, string objectId, string roleName)
        {
            // Principal name, object id and role name are forwarded unchanged; returns nothing.
            AzureSubscriptionsController.AssignAzureRoleToUser(itemId, userPrincipalName, objectId, roleName);
        }

        /// <summary>
        /// Remove azure role from user
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
        public void DeleteAzureRoleFromUser(int itemId, string userPrincipalName, string objectId, string roleName)
        {
            // Same arguments as AssignAzureRoleToUser, bound to DELETE.
            AzureSubscriptionsController.DeleteAzureRoleFromUser(itemId, userPrincipalName, objectId, roleName);
        }

        /// <summary>
        /// Get azure role definitions
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public AzureRoleDefinition[] GetAzureRoleDefinitions(int itemId)
        {
            // Returns the controller's role definitions array.
            return AzureSubscriptionsController.GetAzureRoleDefinitions(itemId);
        }

        /// <summary>
        /// Get azure user role assignments
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public AzureUserRoleAssignment[] GetAzureUserRoleAssignments(int itemId)
        {
            // Returns the controller's role assignments array.
            return AzureSubscriptionsController.GetAzureUserRoleAssignments(itemId);
        }

        /// <summary>
        /// Create or update azure OMS workspace
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public ResultObject CreateOrUpdateAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, SkuNameEnum sku)
        {
            // All seven arguments, including the SkuNameEnum value, go through in declared order.
            return AzureSubscriptionsController.CreateOrUpdateAzureOMSWorkspace(
                itemId, resourceGroupName, workspaceName, azureLocation, retentionInDays, windowsEventLogNames, sku);
        }

        /// <summary>
        /// Remove azure OMS workspace
        /// </summary>
        [WebMethod, OperationContract,WebInvoke(Method = "DELETE")]
        public ResultObject RemoveAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName)
        {
            // Returns the controller's ResultObject.
            return AzureSubscriptionsController.RemoveAzureOMSWorkspace(itemId, resourceGroupName, workspaceName);
        }

        /// <summary>
        /// Get by user defined criteria azure OMS workspace
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public AzureOMSWorkspace GetAzureOMSWorkspace(int itemId)
        {
            // Only the item id is given; the controller chooses the workspace.
            return AzureSubscriptionsController.GetAzureOMSWorkspace(itemId);
        }

        /// <summary>
        /// Get all azure OMS workspaces
        /// </summary>

        [WebMethod, OperationContract, WebGet]
        public AzureOMSWorkspace[] GetAzureOMSWorkspaces(int itemId)
        {
            // Returns the controller's array unchanged.
            return AzureSubscriptionsController.GetAzureOMSWorkspaces(itemId);
        }
        /// <summary>
        /// Reads activity alerts for one named workspace in one resource group.
        /// </summary>
        [WebMethod, OperationContract,WebGet]
        public AzureActivityItem[] QueryAzureActivityAlerts(int itemId, string resourceGroupName, string workspaceName)
        {
            // Returns the controller's array unchanged.
            return AzureSubscriptionsController.QueryAzureActivityAlerts(itemId, resourceGroupName, workspaceName);
        }
        #endregion

        #region Azure alerts

        /// <summary>
        /// Get azure alert template
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public List<AlertTemplate> GetAzureAlertTemplates(int userId)
        {
            // Every alert template call goes through Singleton<AzureAlertsController>.Inst written
            // in full.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureAlertTemplates(userId);
        }

        /// <summary>
        /// Get azure alert template
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public AlertTemplate GetAzureAlertTemplate(int id)
        {
            // Keyed by template id alone, with no user id.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureAlertTemplate(id);
        }

        /// <summary>
        /// Delete azure alert template
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
        public void DeleteAzureAlertTemplate(int userId, int id)
        {
            // Returns nothing; user id and template id are forwarded.
            TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.DeleteAzureAlertTemplate(userId, id);
        }

        /// <summary>
        /// Get azure alert template by name
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public AlertTemplate GetAzureAlertTemplateByName(int userId, string name)
        {
            // Both arguments pass through unchanged.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureAlertTemplateByName(userId, name);
        }

        /// <summary>
        /// Get azure activity log alert template
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id)
        {
            // Returns the activity log form of a template by id.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureActivityLogAlertTemplate(id);
        }

        /// <summary>
        /// Get azure metric alert template
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public MetricAlertTemplate GetAzureMetricAlertTemplate(int id)
        {
            // Returns the metric form of a template by id.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureMetricAlertTemplate(id);
        }

        /// <summary>
        /// Get azure log action template
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id)
        {
            // Returns the log alert action form of a template by id.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureLogAlertActionTemplate(id);
        }

        /// <summary>
        /// Get alert templates paged
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public TalleRex.EnterpriseServer.Base.Azure.AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged(int userId, int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Filter, sort and paging values are forwarded in declared order.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureAlertTemplatesPaged(userId, itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Check Publeshing Of Azure Alert Template
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public PublishingResult CheckPublishingOfAzureAlertTemplate(int userId, int itemId, int templateId, bool onlyActiveUsers)
        {
            // The onlyActiveUsers flag is forwarded as given.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.CheckPublishingOfAzureAlertTemplate(userId, itemId, templateId, onlyActiveUsers);
        }

        /// <summary>
        /// Get all azure resources types of tenants
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public string[] GetAllAzureResourcesTypesOfTenants(int userId, int itemId)
        {
            // Returns the controller's string array.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAllAzureResourcesTypesOfTenants(userId, itemId);
        }

        /// <summary>
        /// Get azure tenants
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public string[] GetAzureTenants(int userId)
        {
            // Returns the controller's tenant strings for the user.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureTenants(userId);
        }

        /// <summary>
        /// Add or update azure activity log alert template
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string category, string operationName, string eventLevel, string status, string caller)
        {
            // All thirteen values pass through in declared order.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.AddOrUpdateAzureActivityLogAlertTemplate(userId, templateId, enable, disablingAlertOnCustomerLevel, resourceType, name, description, emailAddresses, category, operationName, eventLevel, status, caller);
        }

        /// <summary>
        /// Add or update azure metric alert template
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public AlertTemplate AddOrUpdateAzureMetricAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, int severity, string evaluationFrequency, string windowSize, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaEntity[] metricCriterias)
        {
            // The metric criteria array is fully qualified to select the AzureMonitor type.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.AddOrUpdateAzureMetricAlertTemplate(userId, templateId, enable, disablingAlertOnCustomerLevel, resourceType, name, description, emailAddresses, severity, evaluationFrequency, windowSize, metricCriterias);
        }

        /// <summary>
        /// POST endpoint creating or updating alert rules; returns nothing.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public void CreateOrUpdateAzureAlertRules(int itemId, string resourceGroup, string locationForNewResourceGroup, int alertTemplateId)
        {
            // Passes alertTemplateId before locationForNewResourceGroup, the reverse of this
            // method's own parameter order, so the two positions must be kept aligned if either
            // signature changes.
            TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.CreateOrUpdateAzureAlertRules(itemId, resourceGroup, alertTemplateId, locationForNewResourceGroup);
        }

        /// <summary>
        /// Get azure activity log operations
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public ActivityLogOperation[] GetAzureActivityLogOperations(int userId, string resourceType)
        {
            // Both arguments pass through unchanged.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureActivityLogOperations(userId, resourceType);
        }

        /// <summary>
        /// Get azure metric definitions
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public MetricDefinition[] GetAzureMetricDefinitions(int userId, int itemId, string resourceType)
        {
            // Returns the controller's metric definitions array.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureMetricDefinitions(userId, itemId, resourceType);
        }

        /// <summary>
        /// Get azure saved searches
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public SavedSearch[] GetAzureSavedSearches(int userId)
        {
            // Returns the controller's saved searches for the user.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.GetAzureSavedSearches(userId);
        }

        /// <summary>
        /// Add or update azure log alert action template
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public AlertTemplate AddOrUpdateAzureLogAlertActionTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string thresholdOperator, int thresholdValue, string customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan)
        {
            // All fifteen values pass through in declared order.
            return TalleRex.EnterpriseServer.Code.Common.Singleton<AzureAlertsController>.Inst.AddOrUpdateAzureLogAlertActionTemplate(userId, templateId, enable, disablingAlertOnCustomerLevel, name, description, emailAddresses, savedSearchQuery, savedSearchId, thresholdOperator, thresholdValue, customEmailSubject, severity, scheduleInterval, scheduleQueryTimeSpan);
        }

        #endregion

        #region Microsoft Cloud Agreement
        /// <summary>
        /// Get cloud agreement acceptance for organization from organization context by itemId
        /// </summary>
        /// <param name="itemId">Organization ItemId</param>
        /// <returns>Cloud Agreement acceptance</returns>
        [WebMethod, OperationContract, WebGet]
        public CloudAgreementAcceptance GetCloudAgreementAcceptanceForOrganization(int itemId)
        {
            // Goes through MicrosoftCloudAgreementController.Inst.
            return MicrosoftCloudAgreementController.Inst.GetCloudAgreementAcceptanceForOrganization(itemId);
        }

        /// <summary>
        /// Accept current cloud agreement for organization
        /// </summary>
        /// <param name="acceptance">Cloud agreement acceptance</param>
        /// <returns>PDF cloud agreement document</returns>
        [WebMethod, OperationContract, WebInvoke(Method = "POST")]
        public byte[] AcceptCloudAgreement(CloudAgreementAcceptance acceptance)
        {
            // The acceptance object arrives in the POST body, and the controller's bytes are
            // returned.
            return MicrosoftCloudAgreementController.Inst.AcceptCloudAgreement(acceptance);
        }

        /// <summary>
        /// Reset cloud agreement acceptance for organization from organization context by itemId
        /// </summary>
        /// <param name="itemId">Organization ItemId</param>
        [WebMethod, OperationContract, WebGet]
        public void ResetCloudAgreementAcceptance(int itemId)
        {
            // Returns nothing; the reset is started by GET.
            MicrosoftCloudAgreementController.Inst.ResetCloudAgreementAcceptance(itemId);
        }

        /// <summary>
        /// Check if cloud agreement exist in Tenant billing
        /// </summary>
        /// <param name="itemId">Organization ItemId</param>
        [WebMethod, OperationContract, WebGet]
        public bool CheckCustomerAgreementsExistanse(int itemId)
        {
            // Returns the controller's bool unchanged.
            return MicrosoftCloudAgreementController.Inst.CheckCustomerAgreementsExistanse(itemId);
        }

        /// <summary>
        /// Send Ms Cloud Agreement messsage
        /// </summary>
        /// <param name="itemId">Organization ItemId</param>
        /// <param name="webPortalUrl">webPortalUrl</param>
        /// <param name="email">mail</param>
        [WebMethod, OperationContract, WebGet]
        public void SendMSCloudAgreementMessages(int itemId, string webPortalUrl, string email)
        {
            // The public name is plural while the controller method is
            // SendMSCloudAgreementMessage.
            MicrosoftCloudAgreementController.Inst.SendMSCloudAgreementMessage(itemId, webPortalUrl, email);
        }
        #endregion

        #region Guest Users

        /// <summary>
        /// Filter, sort and paging values for guest users, in declared order.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public GuestUsersPaged GetGuestUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
           // Goes through GuestUsersController.Inst.
           return GuestUsersController.Inst.GetGuestUsersPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// DELETE endpoint keyed by principal name and object id; returns nothing.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
        public void RemoveGuestUser(int itemId, string userPrincipalName, string objectId)
        {
            // Both identifiers are forwarded together.
            GuestUsersController.Inst.RemoveGuestUser(itemId, userPrincipalName, objectId);
        }

        /// <summary>
        /// Reads one guest user by object id.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public GuestUser GetGuestUser(int itemId, string objectId)
        {
            // Returns the controller's GuestUser unchanged.
            return GuestUsersController.Inst.GetGuestUser(itemId, objectId);
        }

        /// <summary>
        /// Sends an invitation by GET, with the message, expiry in days and redirect URL as query
        /// values.
        /// </summary>
        [WebMethod, OperationContract, WebGet]
        public void InviteGuestUser(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl)
        {
            // Returns nothing; all five arguments are forwarded.
            GuestUsersController.Inst.InviteGuestUser(itemId, emailAddress, inviteMessage, expirationTimeInDays, redirectUrl);
        }

        /// <summary>
        /// PATCH endpoint changing one guest's expiry in days.
        /// </summary>
        [WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
        public void UpdateGuestUserExpirationTime(int itemId, string objectId, int expirationTimeInDays)
        {
            // Returns nothing to the caller.
            GuestUsersController.Inst.UpdateGuestUserExpirationTime(itemId, objectId, expirationTimeInDays);
        }
        #endregion
    }
}
