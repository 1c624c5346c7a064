/*
 * Exposes HTTP POST endpoints for Microsoft Online Services offers, OneDrive sites and Entra role
 * assignments, each handing its arguments straight to _microsoftOnlineServicesController, except
 * one licence query that goes to _office365LicensesController. Access attributes gate every
 * endpoint by peer permission and access type, except one that is marked UnrestrictedAccess. Item
 * ids are tagged with OrgItemId. Endpoints that return O365Offer objects pass them through
 * ForCaller. For a caller whose _securityContext is not administrator, ForCaller sets ListPrice to
 * 0 on every price of the offer and, recursively, of its prerequisite offers. ForCaller changes
 * the instances it is handed and makes no copies of them.
 */
namespace TalleRex.EnterpriseServer.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Code.Common.PeerRolesSecurity;
    using Code.Common.PeerRolesSecurity.ParameterAttributes;
    using Code.MicrosoftOnlineServices;
    using Microsoft.AspNetCore.Mvc;
    using TalleRex.Base.Access;
    using TalleRex.Base.MvcWebApi.Attributes;
    using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
    using TalleRex.EnterpriseServer.Base.o365;
    using TalleRex.Providers.Base.HostedSolution;
    using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
    using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim;
    using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
    using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
    using TalleRex.Providers.Base.ResultObjects;
    using Code.Common;

    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        #region MicrosoftOnlineServicesController

        #region HostingPlanAddonsOffers

        /// <summary>
        /// Returns the add-on offers used by hosting plans; non-administrators receive them with
        /// every ListPrice set to 0.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Read)]
        [Access(PeerPerm.HostedOrg, RoleAccessType.Read)]
        [AiExposed]
        public O365Offer[] GetHostingPlanAddonsOffers()
        {
            // ForCaller runs after the inner call, so the price stripping covers whatever list the
            // inner controller returns, including a null list, which comes back as null.
            return ForCaller(_microsoftOnlineServicesController.GetHostingPlanAddonsOffers());
        }

        #endregion

        #region Software offers

        /// <summary>
        /// Open only to Provider account types with Settings write access; the CSV bytes are
        /// forwarded unchanged and nothing is returned to the caller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Write, AccountTypes = PeerPermContext.Provider)]
        public void ImportSoftwareOffers(byte[] softwareCsvData)
        {
            _microsoftOnlineServicesController.ImportSoftwareOffers(softwareCsvData);
        }

        #endregion

        #region Offers

        /// <summary>
        /// Offers currently in use, with list prices hidden from non-administrators by ForCaller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Read)]
        [AiExposed]
        public O365Offer[] GetO365OffersInUse()
        {
            return ForCaller(_microsoftOnlineServicesController.GetO365OffersInUse());
        }

        /// <summary>
        /// Add-ons of one offer for the organisation identified by itemId, returned through
        /// ForCaller like the other offer lists.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Read)]
        [Access(PeerPerm.HostedOrg, RoleAccessType.Write)]
        [AiExposed]
        public O365Offer[] GetO365OfferAddonsWithUsingQuotas(string offerId, [OrgItemId]int itemId)
        {
            return ForCaller(_microsoftOnlineServicesController.GetO365OfferAddonsWithUsingQuotas(offerId, itemId));
        }

        /// <summary>
        /// Get Microsoft Online Service offer with list of prerequisite offers
        /// </summary>
        /// <returns>Microsoft Online Service offer</returns>
        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Read)]
        [Access(PeerPerm.HostedOrg, RoleAccessType.Write)]
        [AiExposed]
        public O365Offer GetO365OfferWithPrerequisiteOffers(string offerId, [OrgItemId]int itemId)
        {
            // The single-offer overload of ForCaller also walks PrerequisiteOffers, so prices in
            // the prerequisite list are hidden as well.
            return ForCaller(_microsoftOnlineServicesController.GetO365OfferWithPrerequisiteOffers(offerId, itemId));
        }

        /// <summary>
        /// GetO365OfferLiteData
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.HostedOrg, RoleAccessType.Read)]
        [AiExposed]
        public O365Offer GetO365OfferLiteData(string offerId)
        {
            // Needs only HostedOrg read, unlike the Settings-gated offer reads; the result is
            // still stripped for non-administrators.
            return ForCaller(_microsoftOnlineServicesController.GetO365OfferLiteData(offerId));
        }

        /// <summary>
        /// Get Microsoft Online Service offer with list of all prerequisite offers
        /// </summary>
        /// <returns>Microsoft Online Service offer</returns>
        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Read)]
        [AiExposed]
        public O365Offer GetO365OfferWithAllPrerequisiteOffers(string offerId)
        {
            // ForCaller recurses to any depth, so prices of nested prerequisites are zeroed too.
            return ForCaller(_microsoftOnlineServicesController.GetO365OfferWithAllPrerequisiteOffers(offerId));
        }

        /// <summary>
        /// Exclude OfferAddons And NotAvailable Ids
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Write)]
        public string[] ExcludeOfferAddonsAndNotAvailableIds(string[] offersIds)
        {
            // Returns plain id strings, so no ForCaller filtering is applied here.
            return _microsoftOnlineServicesController.ExcludeOfferAddonsAndNotAvailableIds(offersIds);
        }

        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Read)]
        [Access(PeerPerm.HostedOrg, RoleAccessType.Write)]
        [AiExposed]
        public O365Offer GetO365OfferById(string offerId)
        {
            // The inner GetO365Offer is called with false as its second argument; the result is
            // then filtered for non-administrators.
            var result = _microsoftOnlineServicesController.GetO365Offer(offerId, false);
            return ForCaller(result);
        }

        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Read)]
        [AiExposed]
        public O365Offer GetO365OfferByIdWithPrices(string offerId)
        {
            // Even though prices are loaded here, a non-administrator gets each ListPrice as 0, so
            // only administrators see the real list price. For example, a price of 12.5 stays 12.5
            // for an administrator and becomes 0 for anyone else.
            var result = _microsoftOnlineServicesController.GetO365OfferWithPrices(offerId);
            return ForCaller(result);
        }

        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Write, AccountTypes = PeerPermContext.Provider)]
        public TalleRex.Providers.Base.ResultObjects.ResultObject AddO365Offer(O365Offer offer)
        {
            // The ResultObject from the inner controller is returned unchanged; success or failure
            // is reported through it rather than by an exception raised here.
            var result = _microsoftOnlineServicesController.AddO365Offer(offer);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Write, AccountTypes = PeerPermContext.Provider)]
        public ResultObject UpdateO365Offer(O365Offer offer)
        {
            // Passes true as the second argument of the inner UpdateO365Offer and returns its
            // ResultObject directly.
            return _microsoftOnlineServicesController.UpdateO365Offer(offer, true);
        }

        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Write, AccountTypes = PeerPermContext.Provider)]
        public TalleRex.Providers.Base.ResultObjects.ResultObject DeleteO365Offer(string offerId)
        {
            // Provider-only like the add and update endpoints; the inner ResultObject is passed
            // back as is.
            var result = _microsoftOnlineServicesController.DeleteO365Offer(offerId);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Read)]
        [AiExposed]
        public List<O365ResourceGroup> GetAllO365ResourceGroups()
        {
            // Resource groups carry no prices, so they are returned without ForCaller filtering.
            return _microsoftOnlineServicesController.GetAllO365ResourceGroups();
        }

        [HttpPost]
        [Access(PeerPerm.HostedOrg, RoleAccessType.Read)]
        [AiExposed]
        public List<O365ResourceGroup> GetO365OfferResourceGroups(string offerId)
        {
            // Gated by HostedOrg read, unlike the Settings read used for the full resource group
            // list above.
            return _microsoftOnlineServicesController.GetO365OfferResourceGroups(offerId);
        }

        [HttpPost]
        [Access(PeerPerm.Settings, RoleAccessType.Write, AccountTypes = PeerPermContext.Provider)]
        [AiExposed]
        public void SaveO365ResourceGroups(string offerId, List<O365ResourceGroup> groups)
        {
            // Replaces the offer's resource groups with the given list through the inner
            // controller; limited to Provider account types with Settings write access.
            _microsoftOnlineServicesController.SaveO365ResourceGroups(offerId, groups);
        }

        /// <summary>
        /// Check MOS offer resource group
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Check MOS offer resource group")]
        [AiExposed]
        public bool CheckMosOfferResourceGroup(string resourceGroup, List<string> offerIds)
        {
            // UnrestrictedAccess places no peer permission check on this endpoint; the text passed
            // to the attribute only describes it.
            return _microsoftOnlineServicesController.CheckMosOfferResourceGroup(resourceGroup, offerIds);
        }

        /// <summary>
        /// Array form of ForCaller: a null array or an administrator caller returns the input
        /// untouched; otherwise each element is stripped in place and the same array is returned.
        /// Null elements are tolerated because WithoutPartnerCost checks for null.
        /// </summary>
        private O365Offer[] ForCaller(O365Offer[] offers)
        {
            if (offers == null || _securityContext.IsAdministrator)
            {
                return offers;
            }

            foreach (var offer in offers)
            {
                WithoutPartnerCost(offer);
            }

            return offers;
        }

        /// <summary>
        /// Single-offer form: null or an administrator caller passes straight through, otherwise
        /// the offer is stripped in place and the same instance is returned.
        /// </summary>
        private O365Offer ForCaller(O365Offer offer)
        {
            if (offer == null || _securityContext.IsAdministrator)
            {
                return offer;
            }

            WithoutPartnerCost(offer);

            return offer;
        }

        /// <summary>
        /// Zeroes ListPrice on every entry of Prices, then repeats the same work on each entry of
        /// PrerequisiteOffers. For example, an offer with prices 10 and 20 and one prerequisite
        /// with price 5 ends with all three ListPrice values at 0.
        /// </summary>
        private static void WithoutPartnerCost(O365Offer offer)
        {
            // A null offer or a null Prices list is replaced by an empty list, so the loop runs
            // zero times instead of throwing.
            foreach (var o365OfferPrice in offer?.Prices ?? new List<O365OfferPrice>())
            {
                o365OfferPrice.ListPrice = 0;
            }
            
            // The loop variable holds a prerequisite O365Offer despite its name; the recursion
            // repeats the same stripping on it and on its own prerequisites.
            foreach (var o365OfferPrice in offer?.PrerequisiteOffers ?? new List<O365Offer>())
            {
                WithoutPartnerCost(o365OfferPrice);
            }
        }

        #endregion

        #region OneDrive

        /// <summary>
        /// Awaits the inner call and returns its list unchanged; one call covers several users
        /// given by their user principal names.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OneDrive, RoleAccessType.Read)]
        [Access(PeerPerm.ExchangeOnline, RoleAccessType.Read)]
        [AiExposed]
        public async Task<List<O365OneDriveInfo>> GetO365OneDrivesInfo([OrgItemId] int itemId, string[] usersPrincipalNames)
        {
            var result = await _microsoftOnlineServicesController.GetO365OneDrivesInfo(itemId, usersPrincipalNames);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ExchangeOnline, RoleAccessType.Read)]
        [AiExposed]
        public async Task<OneDriveInfo> GetOneDriveInfo([OrgItemId] int organizationItemId, string userPrincipalName)
        {
            // Returns OneDrive details for a single user principal name in the organisation given
            // by organizationItemId.
            var result = await _microsoftOnlineServicesController.GetOneDriveInfo(organizationItemId, userPrincipalName);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ExchangeOnline, RoleAccessType.Write)]
        public void RemoveOneDriveOwner([OrgItemId] int itemId, string userPrincipalName, string ownerIdentity)
        {
            // Changes OneDrive ownership, so it needs ExchangeOnline write rather than the read
            // access used by the OneDrive queries.
            _microsoftOnlineServicesController.RemoveOneDriveOwner(itemId, userPrincipalName, ownerIdentity);
        }

        [HttpPost]
        [Access(PeerPerm.ExchangeOnline, RoleAccessType.Write)]
        public void SetOneDriveNewOwner([OrgItemId] int itemId, string userPrincipalName, string newOwnerIdentity)
        {
            // Assigns newOwnerIdentity as an owner of the user's OneDrive through the inner
            // controller; nothing is returned.
            _microsoftOnlineServicesController.SetOneDriveNewOwner(itemId, userPrincipalName, newOwnerIdentity);
        }

        [HttpPost]
        [Access(PeerPerm.ExchangeOnline, RoleAccessType.Read)]
        [AiExposed]
        public SiteUser[] GetOneDriveOwners([OrgItemId] int itemId, string userPrincipalName)
        {
            // Returns the owners of the user's OneDrive as SiteUser records, unchanged.
            return _microsoftOnlineServicesController.GetOneDriveOwners(itemId, userPrincipalName);
        }

        [HttpPost]
        [Access(PeerPerm.FileServices, RoleAccessType.Read)]
        [AiExposed]
        public string GetLinkToOneDrive([OrgItemId] int itemId, string userPrincipalName)
        {
            // Gated by FileServices read, not the ExchangeOnline permission used by the other
            // OneDrive endpoints.
            return _microsoftOnlineServicesController.GetLinkToOneDrive(itemId, userPrincipalName);
        }

        [HttpPost]
        [Access(PeerPerm.ExchangeOnline, RoleAccessType.Allow)]
        [AiExposed]
        public List<OrganizationUser> GetO365UserPrincipalNamesWithOneDriveLicenses([OrgItemId] int itemId)
        {
            // The only endpoint here that uses _office365LicensesController, and it checks
            // ExchangeOnline with the Allow access type.
            return _office365LicensesController.GetO365UserPrincipalNamesWithOneDriveLicenses(itemId);
        }

        #endregion

        #region Entra Role

        /// <summary>
        /// Role endpoints are gated by the Azure permission; reads need read access and every
        /// change needs write access.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Read)]
        [AiExposed]
        public EntraRoleAssignment[] GetRoleAssignmentInstances([OrgItemId] int itemId, string userPrincipalId)
        {
            // Returns the user's role assignment instances from the inner controller without
            // change.
            var result = _microsoftOnlineServicesController.GetRoleAssignmentInstances(itemId, userPrincipalId);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Read)]
        [AiExposed]
        public EntraRoleAssignment[] GetRoleEligibilityInstances([OrgItemId] int itemId, string userPrincipalId)
        {
            // Returns the user's role eligibility instances from the inner controller without
            // change.
            var result = _microsoftOnlineServicesController.GetRoleEligibilityInstances(itemId, userPrincipalId);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Write)]
        public void RemoveRoleEligibility([OrgItemId] int itemId, string userPrincipalId, string roleDefinitionId)
        {
            // Removes the eligibility identified by the pair of userPrincipalId and
            // roleDefinitionId.
            _microsoftOnlineServicesController.RemoveRoleEligibility(itemId, userPrincipalId, roleDefinitionId);
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Write)]
        public void CreateRoleEligibility([OrgItemId] int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            // A null endDateTime is passed through unchanged; how it is read is left to the inner
            // controller.
            _microsoftOnlineServicesController.CreateRoleEligibility(itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime);
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Write)]
        public void RemoveRoleAssignment([OrgItemId] int itemId, string userPrincipalId, string roleDefinitionId)
        {
            // Removes the assignment identified by userPrincipalId and roleDefinitionId; nothing
            // is returned.
            _microsoftOnlineServicesController.RemoveRoleAssignment(itemId, userPrincipalId, roleDefinitionId);
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Write)]
        public void ActivateEligibleRoleAssignment([OrgItemId] int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            // Takes the same justification and time window arguments as the create and update
            // calls, forwarded in the same order.
            _microsoftOnlineServicesController.ActivateEligibleRoleAssignment(itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime);
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Write)]
        [Access(PeerPerm.SharePointOnline, RoleAccessType.Write)]
        [Access(PeerPerm.Portal, RoleAccessType.Read)]
        [Access(PeerPerm.Users, RoleAccessType.Read)]
        [AiExposed]
        public DirectoryRole[] GetDirectoryRoleTemplates([OrgItemId] int itemId)
        {
            // Accepts any of four Access attributes' permissions (Azure, SharePointOnline, Portal,
            // Users) as declared; the templates are returned unchanged.
            var result = _microsoftOnlineServicesController.GetDirectoryRoleTemplates(itemId);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Write)]
        [AiExposed]
        public EntraRoleAssignment[] GetExpiredRoleAssignments([OrgItemId] int itemId, string userPrincipalId)
        {
            // Declared with Azure write access although it only returns data; the result is passed
            // back as is.
            var result = _microsoftOnlineServicesController.GetExpiredRoleAssignments(itemId, userPrincipalId);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Write)]
        public void CreateRoleAssignment([OrgItemId] int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            // Same argument order as CreateRoleEligibility: ids first, then justification, start
            // and an optional end.
            _microsoftOnlineServicesController.CreateRoleAssignment(itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime);
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Write)]
        public void UpdateRoleAssignment([OrgItemId] int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            // Forwards the new justification and time window for an existing assignment.
            _microsoftOnlineServicesController.UpdateRoleAssignment(itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime);
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Write)]
        public void UpdateRoleEligibility([OrgItemId] int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            // Forwards the new justification and time window for an existing eligibility.
            _microsoftOnlineServicesController.UpdateRoleEligibility(itemId, userPrincipalId, roleDefinitionId,justification, startDateTime, endDateTime);
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Write)]
        public void ExtendRoleAssignment([OrgItemId] int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset? endDateTime)
        {
            // Takes no start time; only justification and the optional new end time are forwarded.
            _microsoftOnlineServicesController.ExtendRoleAssignment(itemId, userPrincipalId, roleDefinitionId, justification, endDateTime);
        }

        [HttpPost]
        [Access(PeerPerm.Azure, RoleAccessType.Read)]
        [Access(PeerPerm.SharePointOnline, RoleAccessType.Read)]
        [Access(PeerPerm.Portal, RoleAccessType.Read)]
        [Access(PeerPerm.Users, RoleAccessType.Read)]
        [AiExposed]
        public bool CheckAzurePremiumP2License([OrgItemId] int itemId)
        {
            // Returns the inner controller's licence check result directly, under the same four
            // read permissions as the template listing uses.
            return _microsoftOnlineServicesController.CheckAzurePremiumP2License(itemId);
        }

        #endregion

        #endregion
    }
}
