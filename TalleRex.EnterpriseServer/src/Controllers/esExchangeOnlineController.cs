/*
 * Exposes Exchange Online administration as an authenticated HTTP POST API. Almost every action
 * forwards its arguments unchanged to the injected Exchange Online controller and returns its
 * result as is. A few actions do more. Account and mailbox-rule lookups hide results from
 * organizations the caller's security context cannot reach. Signature and archive actions check
 * that the ids belong to the organization before delegating. The inbound-connector actions
 * maintain a database table that links connector identities to email routes, and each write to it
 * first checks that the organization's package offers the route.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.Base.Access;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using System;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.EmailSecurity;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Authorize covers the whole class, so every action needs an authenticated caller. The route
    /// template maps each public action to esExchangeOnline/&lt;ActionName&gt;, so renaming a
    /// method changes the URL clients call. Every action is marked HttpPost, including pure reads,
    /// and each declares its own permission through Access or UnrestrictedAccess attributes.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esExchangeOnlineController : ControllerBase
    {
        /// <summary>
        /// Used by one action only, GetExchangeMailboxesStatistics, which reads statistics straight
        /// from the data provider instead of through the Exchange Online controller.
        /// </summary>
        private readonly IDataProvider _dataProvider;
        /// <summary>
        /// Target of nearly every action in this class. For those one-line forwards, this class
        /// adds no validation, paging logic or error handling, so any such behaviour comes from
        /// this object.
        /// </summary>
        private readonly IExchangeOnlineController _exchangeOnlineController;
        /// <summary>
        /// Opens the database context for the email-route connector links. Each use opens a fresh
        /// context inside a using block, so tracked entities never carry over between calls or
        /// requests.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        /// <summary>
        /// Request-scoped security state. It answers whether the caller can reach an organization
        /// and builds a reusable organization filter. It also checks that accounts and email
        /// signatures belong to an organization, and it supplies the current user id passed to
        /// queued archive work.
        /// </summary>
        private readonly SecurityContext _securityContext;
        /// <summary>
        /// Used only by CheckEmailRouteBelongsToOrganization, to find the package of the
        /// organization being changed.
        /// </summary>
        private readonly IOrganizationController _organizationController;
        /// <summary>
        /// Used only by CheckEmailRouteBelongsToOrganization, to list the email security routes
        /// that a package offers.
        /// </summary>
        private readonly IEmailSecurityController _emailSecurityController;

        /// <summary>
        /// Receives all six dependencies from dependency injection and stores them without null
        /// checks. No other state is kept, so each action depends only on its arguments and these
        /// services.
        /// </summary>
        public esExchangeOnlineController(
            IExchangeOnlineController exchangeOnlineController,
            IDataProvider dataProvider,
            IDbContextFactory dbContextFactory,
            SecurityContext securityContext,
            IOrganizationController organizationController,
            IEmailSecurityController emailSecurityController)
        {
            _securityContext = securityContext;
            _exchangeOnlineController = exchangeOnlineController;
            _dataProvider = dataProvider;
            _dbContextFactory = dbContextFactory;
            _organizationController = organizationController;
            _emailSecurityController = emailSecurityController;
        }

        /// <summary>
        /// Lists the RMS templates for the organization in itemId. It declares two read-level
        /// Access attributes, one for transport rules and one for classification, and returns the
        /// provider's list without filtering.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_TransportRules, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed("Exchange Online (Microsoft 365) — Returns the available RMS (Rights Management Service) templates for the given Exchange Online organization. Use this to populate template selectors for transport rules or message encryption.")]
        public List<ExchangeOnlineRMSTemplate> GetRMSTemplate([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.GetRMSTemplate(itemId);
        }

        /// <summary>
        /// Returns the OME configurations of the organization at read level under the
        /// classification permission. The list is passed through untouched, so an empty or null
        /// result reaches the caller as is.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed("Exchange Online (Microsoft 365) — Returns Office Message Encryption (OME) configurations for the given Exchange Online organization. Use this to populate OME selectors in transport rule editors.")]
        public List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.GetOMEConfiguration(itemId);
        }

        /// <summary>
        /// Returns the data classification types for the organization under the same read-level
        /// classification permission as the OME and RMS lookups. Nothing is filtered here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed("Exchange Online (Microsoft 365) — Returns data classification types available for the given Exchange Online organization. Use this to populate sensitivity classification selectors in transport rules.")]
        public List<ExchangeOnlineDataClassification> GetDataClassification([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.GetDataClassification(itemId);
        }

        /// <summary>
        /// Lists the organization's Exchange accounts. accountTypes is a string handed on without
        /// parsing, so its accepted format is whatever the provider controller expects. Read access
        /// is declared for mailboxes, distribution groups and classification.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public List<ExchangeAccount> GetExchangeOnlineAccounts([OrgItemId] int itemId, string accountTypes)
        {
            return _exchangeOnlineController.GetExchangeOnlineAccounts(itemId, accountTypes);
        }

        /// <summary>
        /// Returns the provider's Task directly instead of awaiting it. No state machine is built
        /// here, and any exception stored in the task is observed when the framework awaits the
        /// result.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailboxesFromGraph([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.GetExchangeOnlineMailboxesFromGraph(itemId);
        }

        /// <summary>
        /// Looks up one account and hides it when the caller cannot reach the account's own
        /// organization. A missing account and a forbidden one both come back as null, so callers
        /// cannot tell the two apart.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.HostedExchange, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed("Exchange Online (Microsoft 365) — Returns an Exchange account by its numeric account ID within the given organization. Use this to look up mailbox or user account details when you already have the account ID.")]
        public ExchangeAccount GetAccountById([OrgItemId] int itemId, int accountId)
        {
            ExchangeAccount account = _exchangeOnlineController.GetAccountById(itemId, accountId);
            // The early return keeps the next statement from dereferencing ItemId on a missing
            // account.
            if (account == null)
            {
                return null;
            }

            // The check uses the account's ItemId rather than the itemId argument, so the account
            // is judged by the organization it actually belongs to. For example, if it belongs to
            // organization 42 and the caller lacks access to 42, the result is null; with access,
            // the same object is returned.
            return !_securityContext.HasAccessToOrganization(account.ItemId) ? (ExchangeAccount)null : account;
        }

        /// <summary>
        /// Batch form of GetAccountById. Accounts from organizations the caller cannot reach are
        /// silently dropped, so the list can be shorter than accountIds and keeps the provider's
        /// order. Example: ids 1, 2 and 3 resolve to accounts in organizations 10, 10 and 11, and
        /// the caller can reach only 10; the result holds the first two accounts.
        /// </summary>
        [AiExposed("Exchange Online (Microsoft 365) — Returns Exchange accounts for a batch of numeric account IDs (accountIds) in the organization (itemId). Use this to resolve many mailbox or user accounts in one call.")]
        [HttpPost]
        [Access(PeerPerm.HostedExchange, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public List<ExchangeAccount> GetAccountsByIds([OrgItemId] int itemId, int[] accountIds)
        {
            // The filter is built once and then called once per account, instead of asking the
            // security context for a new filter for every element.
            Func<int, bool> canAccess = _securityContext.CreateOrgAccessFilter();
            return _exchangeOnlineController.GetAccountsByIds(itemId, accountIds).Where(a => canAccess(a.ItemId)).ToList();
        }

        /// <summary>
        /// Makes two provider lookups for the same id. The plain GetAccountById call serves only to
        /// learn the account's organization for the access check. The richer
        /// GetAccountByIdWithOnlineTypes call then supplies the object that is returned.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public ExchangeAccount GetAccountByIdWithOnlineTypes([OrgItemId] int itemId, int accountId)
        {
            ExchangeAccount account = _exchangeOnlineController.GetAccountById(itemId, accountId);
            // A missing account returns null before any access check or second lookup runs.
            if (account == null)
            {
                return null;
            }

            // The second lookup runs only after the check passes, and its result is returned
            // without being checked again.
            return !_securityContext.HasAccessToOrganization(account.ItemId)
                ? (ExchangeAccount)null
                : _exchangeOnlineController.GetAccountByIdWithOnlineTypes(itemId, accountId);
        }

        /// <summary>
        /// Declares UnrestrictedAccess with a reason text instead of an Access attribute that names
        /// a permission. Beyond the class-wide Authorize, nothing here gates this read of the
        /// organization's modern-authentication flag.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [UnrestrictedAccess("Only enabling check")]
        public bool IsOrganizationModernAuthenticationEnabled([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.IsOrganizationModernAuthenticationEnabled(itemId);
        }

        /// <summary>
        /// Write counterpart of IsOrganizationModernAuthenticationEnabled; it needs write-level
        /// modern-authentication permission. It returns nothing, so a caller learns of failure only
        /// through an exception raised by the provider call.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ModernAuthentication, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SetOrganizationModernAuthentication([OrgItemId] int itemId, bool modernAuthenticationEnabled)
        {
            _exchangeOnlineController.SetOrganizationModernAuthentication(itemId, modernAuthenticationEnabled);
        }

        /// <summary>
        /// Paged mailbox listing. Filter, sort and paging values are forwarded with no range or
        /// null checks, so even negative startRow or maximumRows values reach the provider. When
        /// the caller omits the last three arguments, the provider receives true, false and false
        /// for them.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes(
          [OrgItemId] int itemId,
          string accountTypes,
          string filterColumn,
          string filterValue,
          string sortColumn,
          int startRow,
          int maximumRows,
          bool writeErrorToLog = true,
          bool populateEmailSecurity = false,
          bool simpleVariant = false)
        {
            return _exchangeOnlineController.GetExchangeOnlineMailboxes(itemId, accountTypes, filterColumn, filterValue, sortColumn, startRow, maximumRows, writeErrorToLog, populateEmailSecurity, simpleVariant);
        }

        /// <summary>
        /// Pages public folders with the same free-text filterColumn, filterValue and sortColumn
        /// contract as the other paged lists. It declares the mailboxes read permission and has no
        /// permission of its own.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders(
          [OrgItemId] int itemId,
          string filterColumn,
          string filterValue,
          string sortColumn,
          int startRow,
          int maximumRows)
        {
            return _exchangeOnlineController.GetExchangeOnlinePublicFolders(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Reads the general section of the mailbox named by mailboxName. The route segment is this
        /// method's name exactly as written. SaveExchangeOnlineMailboxGeneralData writes the same
        /// type back.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(
          [OrgItemId] int itemId,
          string mailboxName)
        {
            return _exchangeOnlineController.GetExchangeOnlineMaiboxGeneralData(itemId, mailboxName);
        }

        /// <summary>
        /// Reads the mailbox's contact information. SaveExchangeOnlineMailboxContactInformation
        /// writes the same ExchangeOnlineMailboxContactInformation type back.
        /// </summary>
        [HttpPost]
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(
          [OrgItemId] int itemId,
          string mailboxName)
        {
            return _exchangeOnlineController.GetExchangeOnlineMaiboxContactInformation(itemId, mailboxName);
        }

        /// <summary>
        /// Reads the mailbox's mail tips, in the same type that SaveExchangeOnlineMailboxTip
        /// accepts.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(
          [OrgItemId] int itemId,
          string mailboxName)
        {
            return _exchangeOnlineController.GetExchangeOnlineMaiboxMailTip(itemId, mailboxName);
        }

        /// <summary>
        /// Lists the mailbox's email addresses by identity. The write side, SaveMailBoxAddresses,
        /// also needs the account id, which this read does not take.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(
          [OrgItemId] int itemId,
          string identity)
        {
            return _exchangeOnlineController.GetMailboxEmailAddress(itemId, identity);
        }

        /// <summary>
        /// Reads mail-flow settings by identity, in the same type that SetMailboxMailFlow sends
        /// back, so a client can edit the object and return it.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        [HttpPost]
        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetMailboxMailFlow(itemId, identity);
        }

        /// <summary>
        /// Writes the mail-flow settings and needs write-level mailbox permission. The object is
        /// forwarded whole, with no merging against current values here.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetMailboxMailFlow(
          [OrgItemId] int itemId,
          string identity,
          ExchangeOnlineMailboxMailFlow mailFlow)
        {
            _exchangeOnlineController.SetMailboxMailFlow(itemId, identity, mailFlow);
        }

        /// <summary>
        /// Changes the mailbox's account type to accountTypeId. The provider's integer result is
        /// returned unchanged, and this layer gives it no meaning.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public int SetMailboxType([OrgItemId] int itemId, string identity, int accountTypeId)
        {
            return _exchangeOnlineController.SetMailBoxType(itemId, identity, accountTypeId);
        }

        /// <summary>
        /// Reads the organization section of a mailbox. The write side, SaveMailboxOrganization,
        /// takes a separate update type instead of this one.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public ExchangeOnlineMailboxOrganization GetMailboxOrganization([OrgItemId] int itemId, string mailboxName)
        {
            return _exchangeOnlineController.GetMailboxOrganization(itemId, mailboxName);
        }

        /// <summary>
        /// Reads mailbox usage through the provider's default path. The next action differs from
        /// this one only by the extra argument it passes.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public ExchangeOnlineMailboxUsage GetMailboxUsage([OrgItemId] int itemId, string mailboxName)
        {
            return _exchangeOnlineController.GetMailboxUsage(itemId, mailboxName);
        }

        /// <summary>
        /// Identical to GetMailboxUsage except that it passes true as the third provider argument.
        /// GetMailboxFeaturesWithUsingOwnRunSpace and GetExchangeOnlineMailboxWithUsingOwnRunSpace
        /// follow the same pattern.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public ExchangeOnlineMailboxUsage GetMailboxUsageWithUsingOwnRunspace([OrgItemId] int itemId, string mailboxName)
        {
            return _exchangeOnlineController.GetMailboxUsage(itemId, mailboxName, true);
        }

        /// <summary>
        /// Returns a mailbox type as a string for a user principal name. It declares read-level
        /// Access for both the Exchange Online mailboxes and the HostedExchange permissions.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        [Access(PeerPerm.HostedExchange, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public string GetMailboxTypeIfExists([OrgItemId] int itemId, string userPrincipalName)
        {
            return _exchangeOnlineController.GetMailboxTypeIfExists(itemId, userPrincipalName);
        }

        /// <summary>
        /// Reads delegation settings for the mailbox. Saving goes through SaveMailboxDelegation
        /// with its own update type.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public ExchangeOnlineMailboxDelegation GetMailboxDelegation([OrgItemId] int itemId, string mailboxName)
        {
            return _exchangeOnlineController.GetMailboxDelegation(itemId, mailboxName);
        }

        /// <summary>
        /// Awaits the provider task, so any exception it holds is rethrown inside this method. The
        /// send-as, full-access, calendar and contacts lookups below have the same shape.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public async Task<ExchangeOnlineMailboxSendOnBehalfItem[]> GetMailboxSendOnBehalfUsers(
          [OrgItemId] int itemId,
          string mailboxName)
        {
            return await _exchangeOnlineController.GetMailboxSendOnBehalfUsers(itemId, mailboxName);
        }

        /// <summary>
        /// Lists the users with send-as rights on the mailbox, as an array of provider items.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public async Task<ExchangeOnlineMailboxSendAsItem[]> GetMailboxSendAsUsers(
          [OrgItemId] int itemId,
          string mailboxName)
        {
            return await _exchangeOnlineController.GetMailboxSendAsUsers(itemId, mailboxName);
        }

        /// <summary>
        /// Lists the users with full access to the mailbox. AddMailboxPermissionFullAccess is the
        /// matching write action in this class.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public async Task<ExchangeOnlineMailboxFullAccessItem[]> GetMailboxFullAccessUsers(
          [OrgItemId] int itemId,
          string mailboxName)
        {
            return await _exchangeOnlineController.GetMailboxFullAccessUsers(itemId, mailboxName);
        }

        /// <summary>
        /// Lists the users with access to the mailbox's calendar folder. It uses the same
        /// folder-access item type as GetMailboxContactsAccessUsers.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        [HttpPost]
        public async Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxCalendarAccessUsers(
          [OrgItemId] int itemId,
          string mailboxName)
        {
            return await _exchangeOnlineController.GetMailboxCalendarAccessUsers(itemId, mailboxName);
        }

        /// <summary>
        /// Returns the same item type as GetExchangeOnlineMailboxesFromGraph but awaits the
        /// provider task instead of passing it through, and it calls a different provider method.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public async Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailboxesByItemId(
          [OrgItemId] int itemId)
        {
            return await _exchangeOnlineController.GetExchangeOnlineMailboxesByItemId(itemId);
        }

        /// <summary>
        /// Lists the users with access to the mailbox's contacts folder, in the same item type as
        /// the calendar lookup.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public async Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxContactsAccessUsers(
          [OrgItemId] int itemId,
          string mailboxName)
        {
            return await _exchangeOnlineController.GetMailboxContactsAccessUsers(itemId, mailboxName);
        }

        /// <summary>
        /// Pages distribution groups with the shared filter, sort and paging arguments, none of
        /// which are checked here.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(
          [OrgItemId] int itemId,
          string filterColumn,
          string filterValue,
          string sortColumn,
          int startRow,
          int maximumRows)
        {
            return _exchangeOnlineController.GetExchangeOnlineDistributionGroups(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Pages mail-enabled security groups but returns the distribution-group paged type. It
        /// declares read access for both distribution groups and mail-enabled security groups.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_MailEnabledSecurityGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineMailEnabledSecurityGroups(
          [OrgItemId] int itemId,
          string filterColumn,
          string filterValue,
          string sortColumn,
          int startRow,
          int maximumRows)
        {
            return _exchangeOnlineController.GetExchangeOnlineMailEnabledSecurityGroups(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Reads the groups the mailbox belongs to. Changes go back through SaveMailboxMemberOf
        /// with its own update type.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        [HttpPost]
        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf([OrgItemId] int itemId, string mailboxName)
        {
            return _exchangeOnlineController.GetMailboxMemberOf(itemId, mailboxName);
        }

        /// <summary>
        /// Saves the general section with write-level mailbox permission. The object is forwarded
        /// whole for the mailbox named by mailboxName.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SaveExchangeOnlineMailboxGeneralData(
          [OrgItemId] int itemId,
          string mailboxName,
          ExchangeOnlineMailboxGeneral generalInfo)
        {
            _exchangeOnlineController.SaveExchangeOnlineMailboxGeneralData(itemId, mailboxName, generalInfo);
        }

        /// <summary>
        /// Saves the mailbox's custom attributes. No action in this class reads them back.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SaveExchangeOnlineMailboxCustomAttributes(
          [OrgItemId] int itemId,
          string mailboxName,
          ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            _exchangeOnlineController.SaveExchangeOnlineMailboxCustomAttributes(itemId, mailboxName, attributes);
        }

        /// <summary>
        /// Saves the contact information read by GetExchangeOnlineMaiboxContactInformation.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SaveExchangeOnlineMailboxContactInformation(
          [OrgItemId] int itemId,
          string mailboxName,
          ExchangeOnlineMailboxContactInformation contact)
        {
            _exchangeOnlineController.SaveExchangeOnlineMailboxContactInformation(itemId, mailboxName, contact);
        }

        /// <summary>
        /// Saves the mail tips read by GetExchangeOnlineMaiboxMailTip.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SaveExchangeOnlineMailboxTip([OrgItemId] int itemId, string mailboxName, ExchangeOnlineMailboxMailTips tip)
        {
            _exchangeOnlineController.SaveExchangeOnlineMailboxTip(itemId, mailboxName, tip);
        }

        /// <summary>
        /// Saves the full address list of the mailbox. accountId is forwarded last, in the same
        /// position it has here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SaveMailBoxAddresses(
          [OrgItemId] int itemId,
          string mailboxName,
          List<ExchangeOnlineEmailAddress> addresses,
          int accountId)
        {
            _exchangeOnlineController.SaveMailBoxAddresses(itemId, mailboxName, addresses, accountId);
        }

        /// <summary>
        /// Saves organization changes, using the update type rather than the type returned by
        /// GetMailboxOrganization.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SaveMailboxOrganization(
          [OrgItemId] int itemId,
          string mailboxName,
          ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            _exchangeOnlineController.SaveMailboxOrganization(itemId, mailboxName, organization);
        }

        /// <summary>
        /// Saves delegation changes, using the update type rather than the type returned by
        /// GetMailboxDelegation.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SaveMailboxDelegation(
          [OrgItemId] int itemId,
          string mailboxName,
          ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            _exchangeOnlineController.SaveMailboxDelegation(itemId, mailboxName, delegation);
        }

        /// <summary>
        /// Forwards the forwarding settings in their declared order. The method does not reconcile
        /// enableForwarding with the two target values or with forwardToBoth, so every combination
        /// reaches the provider.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetForwardingAddress(
          [OrgItemId] int itemId,
          string accountName,
          bool enableForwarding,
          string forwardingAccountName,
          string forwardingSmtpAddress,
          bool forwardToBoth)
        {
            _exchangeOnlineController.SetForwardingAddress(itemId, accountName, enableForwarding, forwardingAccountName, forwardingSmtpAddress, forwardToBoth);
        }

        /// <summary>
        /// Saves the mailbox's group memberships from the update object.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SaveMailboxMemberOf(
          [OrgItemId] int itemId,
          string mailboxName,
          ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            _exchangeOnlineController.SaveMailboxMemberOf(itemId, mailboxName, memberOfList);
        }

        /// <summary>
        /// Reads mailbox features through the default provider path.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public ExchangeOnlineMailoboxFeatures GetMailboxFeatures([OrgItemId] int itemId, string mailboxName)
        {
            return _exchangeOnlineController.GetMailboxFeatures(itemId, mailboxName);
        }

        /// <summary>
        /// Same as GetMailboxFeatures, but passes true as the third provider argument.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public ExchangeOnlineMailoboxFeatures GetMailboxFeaturesWithUsingOwnRunSpace([OrgItemId] int itemId, string mailboxName)
        {
            return _exchangeOnlineController.GetMailboxFeatures(itemId, mailboxName, true);
        }

        /// <summary>
        /// The provider call takes accountId before mailboxName, while this action takes it last.
        /// Positions differ between the two signatures, so match them by name when editing either
        /// one.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SaveMailboxFeatures(
          [OrgItemId] int itemId,
          string mailboxName,
          ExchangeOnlineMailoboxFeatures features,
          int accountId)
        {
            _exchangeOnlineController.SaveMailboxFeatures(itemId, accountId, mailboxName, features);
        }

        /// <summary>
        /// Starts the managed folder assistant for one mailbox. It needs write-level mailbox
        /// permission and returns nothing to the caller.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void StartManagedFolderAssistant([OrgItemId] int itemId, string mailboxName)
        {
            _exchangeOnlineController.StartManagedFolderAssistant(itemId, mailboxName);
        }

        /// <summary>
        /// Sets a single boolean flag on the mailbox, the message copy for send-as. The
        /// send-on-behalf flag has a separate action below.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SetMailboxMessageCopyForSentAsEnabled(
          [OrgItemId] int itemId,
          string mailboxName,
          bool messageCopyForSentAsEnabled)
        {
            _exchangeOnlineController.SetMailboxMessageCopyForSentAsEnabled(itemId, mailboxName, messageCopyForSentAsEnabled);
        }

        /// <summary>
        /// Send-on-behalf counterpart of the previous action; it changes only that one flag.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetMailboxMessageCopyForSendOnBehalfEnabled(
          [OrgItemId] int itemId,
          string mailboxName,
          bool messageCopyForSendOnBehalfEnabled)
        {
            _exchangeOnlineController.SetMailboxMessageCopyForSendOnBehalfEnabled(itemId, mailboxName, messageCopyForSendOnBehalfEnabled);
        }

        /// <summary>
        /// Asks whether a domain is accepted for the organization. The string is forwarded without
        /// trimming or case normalisation here.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool CheckIfDomainIsAccepted([OrgItemId] int itemId, string domain)
        {
            return _exchangeOnlineController.CheckIfDomainIsAccepted(itemId, domain);
        }

        /// <summary>
        /// Creates a distribution group and needs Create-level distribution-group permission. The
        /// result is not returned.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.Create)]
        public void CreateDistributionGroup(
          [OrgItemId] int itemId,
          ExchangeOnlineCreateDistributionGroup newGroup)
        {
            _exchangeOnlineController.CreateDistributionGroup(itemId, newGroup);
        }

        /// <summary>
        /// Uses the same creation type as CreateDistributionGroup but a different provider method
        /// and the mail-enabled security group Create permission.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_MailEnabledSecurityGroups, PeerRoles.RoleAccessType.Create)]
        public void CreateMailEnabledSecurityGroup(
          [OrgItemId] int itemId,
          ExchangeOnlineCreateDistributionGroup newGroup)
        {
            _exchangeOnlineController.CreateMailEnabledSecurityGroup(itemId, newGroup);
        }

        /// <summary>
        /// Imports existing groups given as an array of ExchangeAccount. It declares write-level
        /// permission rather than Create.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void ImportDistributionGroupsFromExchange(
          [OrgItemId] int itemId,
          ExchangeAccount[] groupsForImport)
        {
            _exchangeOnlineController.ImportDistributionGroupsFromExchange(itemId, groupsForImport);
        }

        /// <summary>
        /// Deletes a group by the identifier string and needs Delete-level distribution-group
        /// permission.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.Delete)]
        public void DeleteDistributionGroup([OrgItemId] int itemId, string identifier)
        {
            _exchangeOnlineController.DeleteDistributionGroup(itemId, identifier);
        }

        /// <summary>
        /// Reads a group's general settings by identity.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(
          [OrgItemId] int itemId,
          string identity)
        {
            return _exchangeOnlineController.GetDistributionGroupGeneralSettings(itemId, identity);
        }

        /// <summary>
        /// Takes no identity argument. Besides itemId, the settings object is the only input, so
        /// the group to change must be identified inside newSettings.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetDistributionGroupGeneralSettings(
          [OrgItemId] int itemId,
          ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            _exchangeOnlineController.SetDistributionGroupGeneralSettings(itemId, newSettings);
        }

        /// <summary>
        /// Adds a member to the group, identified by the group name and the mailbox's primary email
        /// address.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void AddDistributionGroupMember(
          [OrgItemId] int itemId,
          string groupName,
          string mailboxPrimaryEmailAddress)
        {
            _exchangeOnlineController.AddDistributionGroupMember(itemId, groupName, mailboxPrimaryEmailAddress);
        }

        /// <summary>
        /// Reads a full mailbox object through the default provider path.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineMailbox GetExchangeOnlineMailbox([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetExchangeOnlineMailbox(itemId, identity);
        }

        /// <summary>
        /// Same as GetExchangeOnlineMailbox, but passes true as the third provider argument.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public ExchangeOnlineMailbox GetExchangeOnlineMailboxWithUsingOwnRunSpace([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetExchangeOnlineMailbox(itemId, identity, true);
        }

        /// <summary>
        /// Reads the group's addresses. The route keeps this action's own spelling, which differs
        /// from the provider method it calls.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAdresses([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetDistributionGroupEmailAddresses(itemId, identity);
        }

        /// <summary>
        /// Writes the group's full address list for the identity.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SetDistributionGroupEmailAdresses(
          [OrgItemId] int itemId,
          string identity,
          List<ExchangeOnlineEmailAddress> addresses)
        {
            _exchangeOnlineController.SetDistributionGroupEmailAddresses(itemId, identity, addresses);
        }

        /// <summary>
        /// Checks one address for availability. The query runs under the distribution-group read
        /// permission.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool CheckEmailAdressesAvailability(
          [OrgItemId] int itemId,
          ExchangeOnlineEmailAddress address)
        {
            return _exchangeOnlineController.CheckEmailAdressesAvailability(itemId, address);
        }

        /// <summary>
        /// Exposed as GetDistributionGroup but backed by the provider's
        /// GetExchangeOnlineDistributionGroup.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public ExchangeOnlineDistributionGroup GetDistributionGroup([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetExchangeOnlineDistributionGroup(itemId, identity);
        }

        /// <summary>
        /// Lists the groups that this group is itself a member of.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public List<ExchangeOnlineDistributionGroup> GetDistributionGroupMemberOf([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetDistributionGroupMemberOf(itemId, identity);
        }

        /// <summary>
        /// Writes nested-group membership for the identity from the update object.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetDistributionGroupMemberOf(
          [OrgItemId] int itemId,
          string identity,
          ExchangeOnlineDistributionGroupMemberOfUpdate update)
        {
            _exchangeOnlineController.SetDistributionGroupMemberOf(itemId, identity, update);
        }

        /// <summary>
        /// Reads the group's permission settings, in the same type that
        /// SetDistributionGroupPermissions accepts.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        [HttpPost]
        public ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(
          [OrgItemId] int itemId,
          string identity)
        {
            return _exchangeOnlineController.GetDistributionGroupPermissions(itemId, identity);
        }

        /// <summary>
        /// Writes the permission object back for the identity.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetDistributionGroupPermissions(
          [OrgItemId] int itemId,
          string identity,
          ExchangeOnlineDistributionGroupPermissions permissions)
        {
            _exchangeOnlineController.SetDistributionGroupPermissions(itemId, identity, permissions);
        }

        /// <summary>
        /// Reads the mailbox's out-of-office settings by identity.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public ExchangeOnlineOutOfOffice GetMailboxOofSettings([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetMailboxOofSettings(itemId, identity);
        }

        /// <summary>
        /// Writes out-of-office settings using the type returned by GetMailboxOofSettings.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetMailboxOofSettings(
          [OrgItemId] int itemId,
          string identity,
          ExchangeOnlineOutOfOffice settings)
        {
            _exchangeOnlineController.SetMailboxOofSettings(itemId, identity, settings);
        }

        /// <summary>
        /// Reads a group's mail-flow settings, in the same type that SetDistributionGroupMailFlow
        /// accepts.
        /// </summary>
        [HttpPost]
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(
          [OrgItemId] int itemId,
          string identity)
        {
            return _exchangeOnlineController.GetDistributionGroupMailFlow(itemId, identity);
        }

        /// <summary>
        /// Writes the group's mail-flow settings for the identity.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_DistributionGroups, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SetDistributionGroupMailFlow(
          [OrgItemId] int itemId,
          string identity,
          ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            _exchangeOnlineController.SetDistributionGroupMailFlow(itemId, identity, mailFlow);
        }

        /// <summary>
        /// Resolves an identity string to the numeric account id that the id-based actions take.
        /// The integer comes straight from the provider.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        [HttpPost]
        public int GetAccountIdByEoIdentity([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetAccountIdByEoIdentity(itemId, identity);
        }

        /// <summary>
        /// Loads the account for an identity string and returns the provider's object unchanged.
        /// </summary>
        [AiExposed("Exchange Online (Microsoft 365) — Returns the Exchange Online account (mailbox, contact, group) for the specified identity. Use this to load full account details by identity string.")]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineAccount GetAccount([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetAccount(itemId, identity);
        }

        /// <summary>
        /// Pages mail contacts using the shared filter, sort and paging arguments.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_MailContacts, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public ExchangeOnlineContactsPaged GetMailContactsPaged(
          [OrgItemId] int itemId,
          string filterColumn,
          string filterValue,
          string sortColumn,
          int startRow,
          int maximumRows)
        {
            return _exchangeOnlineController.GetMailContactsPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Removes a contact by identity and needs Delete-level contact permission.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_MailContacts, PeerRoles.RoleAccessType.Delete)]
        public void RemoveContact([OrgItemId] int itemId, string identity)
        {
            _exchangeOnlineController.RemoveContact(itemId, identity);
        }

        /// <summary>
        /// Creates a contact from the creation object and needs Create-level contact permission.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_MailContacts, PeerRoles.RoleAccessType.Create)]
        public void CreateContact(
          [OrgItemId] int itemId,
          ExchangeOnlineCreateContact newContact)
        {
            _exchangeOnlineController.CreateContact(itemId, newContact);
        }

        /// <summary>
        /// Reads one contact by identity.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailContacts, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public ExchangeOnlineContact GetContact(
          [OrgItemId] int itemId,
          string identity)
        {
            return _exchangeOnlineController.GetContact(itemId, identity);
        }

        /// <summary>
        /// Writes a contact. Both the identity and the object are forwarded, so the identity
        /// argument selects the target.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailContacts, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetContact(
          [OrgItemId] int itemId,
          string identity,
          ExchangeOnlineContact contact)
        {
            _exchangeOnlineController.SetContact(itemId, identity, contact);
        }

        /// <summary>
        /// Reads a contact's mail-flow settings.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_MailContacts, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public ExchangeOnlineContactMailFlow GetContactMailFlow(
          [OrgItemId] int itemId,
          string identity)
        {
            return _exchangeOnlineController.GetContactMailFlow(itemId, identity);
        }

        /// <summary>
        /// Writes a contact's mail-flow settings.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailContacts, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetContactMailFlow(
          [OrgItemId] int itemId,
          string identity,
          ExchangeOnlineContactMailFlow flow)
        {
            _exchangeOnlineController.SetContactMailFlow(itemId, identity, flow);
        }

        /// <summary>
        /// Pages retention policy tags with the shared list arguments.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_RetentionPolicyTags, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags(
          [OrgItemId] int itemId,
          string filterColumn,
          string filterValue,
          string sortColumn,
          int startRow,
          int maximumRows)
        {
            return _exchangeOnlineController.GetRetentionPolicyTags(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Reads one retention policy tag by identity.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_RetentionPolicyTags, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(
          [OrgItemId] int itemId,
          string identity)
        {
            return _exchangeOnlineController.GetRetentionPolicyTag(itemId, identity);
        }

        /// <summary>
        /// Creates a tag and, unlike most write actions here, returns the provider's ResultObject
        /// to the caller.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_RetentionPolicyTags, PeerRoles.RoleAccessType.Create)]
        [HttpPost]
        public ResultObject CreateRetentionPolicyTag(
          [OrgItemId] int itemId,
          ExchangeOnlineRetentionPolicyTag tag)
        {
            return _exchangeOnlineController.CreateRetentionPolicyTag(itemId, tag);
        }

        /// <summary>
        /// Updates a tag and also returns a ResultObject. There is no identity parameter, so the
        /// tag object identifies itself.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_RetentionPolicyTags, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public ResultObject UpdateRetentionPolicyTag(
          [OrgItemId] int itemId,
          ExchangeOnlineRetentionPolicyTag tag)
        {
            return _exchangeOnlineController.UpdateRetentionPolicyTag(itemId, tag);
        }

        /// <summary>
        /// Removes a tag by identity and needs Delete-level tag permission.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_RetentionPolicyTags, PeerRoles.RoleAccessType.Delete)]
        [HttpPost]
        public void RemoveRetentionPolicyTag([OrgItemId] int itemId, string identity)
        {
            _exchangeOnlineController.RemoveRetentionPolicyTag(itemId, identity);
        }

        /// <summary>
        /// Pages retention policies, under a permission separate from the tags permission.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_RetentionPolicies, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies(
          [OrgItemId] int itemId,
          string filterColumn,
          string filterValue,
          string sortColumn,
          int startRow,
          int maximumRows)
        {
            return _exchangeOnlineController.GetRetentionPolicies(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Reads one retention policy by identity.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_RetentionPolicies, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public ExchangeOnlineRetentionPolicy GetRetentionPolicy([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetRetentionPolicy(itemId, identity);
        }

        /// <summary>
        /// Creates a policy. Unlike CreateRetentionPolicyTag, it returns nothing.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_RetentionPolicies, PeerRoles.RoleAccessType.Create)]
        [HttpPost]
        public void CreateRetentionPolicy(
          [OrgItemId] int itemId,
          ExchangeOnlineRetentionPolicy policy)
        {
            _exchangeOnlineController.CreateRetentionPolicy(itemId, policy);
        }

        /// <summary>
        /// Updates a policy from the object alone, with no identity argument.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_RetentionPolicies, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void UpdateRetentionPolicy(
          [OrgItemId] int itemId,
          ExchangeOnlineRetentionPolicy policy)
        {
            _exchangeOnlineController.UpdateRetentionPolicy(itemId, policy);
        }

        /// <summary>
        /// Removes a policy by identity.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_RetentionPolicies, PeerRoles.RoleAccessType.Delete)]
        public void RemoveRetentionPolicy([OrgItemId] int itemId, string identity)
        {
            _exchangeOnlineController.RemoveRetentionPolicy(itemId, identity);
        }

        /// <summary>
        /// Reads the organization's transport configuration under the classification read
        /// permission.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public ExchangeOnlineTransportConfig GetTransportConfig([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.GetTransportConfig(itemId);
        }

        /// <summary>
        /// Sets the alternate journaling address from an account object, under the journaling write
        /// permission.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Journaling, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetAlternateJournalingAddress(
          [OrgItemId] int itemId,
          ExchangeOnlineAccount account)
        {
            _exchangeOnlineController.SetAlternateJournalingAddress(itemId, account);
        }

        /// <summary>
        /// Pages journaling rules. GetJournalingRules below returns the full list without paging.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Journaling, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged(
          [OrgItemId] int itemId,
          string filterColumn,
          string filterValue,
          string sortColumn,
          int startRow,
          int maximumRows)
        {
            return _exchangeOnlineController.GetJournalingRulesPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Returns every journaling rule of the organization in one list.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Journaling, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public List<ExchangeOnlineJournalingRule> GetJournalingRules([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.GetJournalingRules(itemId);
        }

        /// <summary>
        /// Reads one journaling rule by identity.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Journaling, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public ExchangeOnlineJournalingRule GetJournalingRule([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetJournalingRule(itemId, identity);
        }

        /// <summary>
        /// Creates a mailbox from the name, password and general info. The password is handed to
        /// the provider without being inspected or kept here, and the provider's ResultObject is
        /// returned.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.Create)]
        [HttpPost]
        public ResultObject CreateExchangeOnlineMailbox([OrgItemId] int itemId, string mailboxName, string password, ExchangeOnlineMailboxGeneral generalInfo)
        {
            return _exchangeOnlineController.CreateExchangeOnlineMailbox(itemId, mailboxName, password, generalInfo);
        }

        /// <summary>
        /// Creates a journaling rule from the rule object.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Journaling, PeerRoles.RoleAccessType.Create)]
        public void CreateJournalingRule(
          [OrgItemId] int itemId,
          ExchangeOnlineJournalingRule rule)
        {
            _exchangeOnlineController.CreateJournalingRule(itemId, rule);
        }

        /// <summary>
        /// Creates the contact used by journaling rules, under the journaling Create permission.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Journaling, PeerRoles.RoleAccessType.Create)]
        [HttpPost]
        public void CreateJournalingRuleContact(
          [OrgItemId] int itemId,
          ExchangeOnlineJournalingRuleContact contact)
        {
            _exchangeOnlineController.CreateJournalingRuleContact(itemId, contact);
        }

        /// <summary>
        /// Lists the organization's inbound connectors and marks each one with whether it is linked
        /// to the given email route.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineInboundConnector[] GetInboundConnectorList([OrgItemId] int itemId, int emailRouteId)
        {
            // Only this provider call uses itemId. The link rows below are selected by
            // emailRouteId alone.
            ExchangeOnlineInboundConnector[] onlineInboundConnectorArray = _exchangeOnlineController.GetInboundConnectorList(itemId);
            // A context of its own for this request, disposed when the list is built.
            using (EnterpriseServerContext context = _dbContextFactory.Create())
            {
                // ToList loads the route's link rows into memory, so the join that follows runs as
                // LINQ to Objects with ordinal string equality, not as a database query.
                List<EmailRouteConnectorsEntity> routeConnectors = context.EmailRouteConnectors.Where(x => x.EmailRouteId == emailRouteId).ToList();
                // Left outer join on connector Identity against the stored ConnectorIdentity,
                // using GroupJoin, then SelectMany over DefaultIfEmpty. Each connector is kept;
                // one without a link pairs with null. Example: with connectors A and B and one
                // link row for A, the pairs are (A, row) and (B, null).
                List<(ExchangeOnlineInboundConnector exchangeOnlineConnector, EmailRouteConnectorsEntity emailRouteConnector)> connectorPairs = onlineInboundConnectorArray.GroupJoin(routeConnectors, eoc => eoc.Identity, erc => erc.ConnectorIdentity, (eoc, tmp) => new
                {
                    eoc = eoc,
                    tmp = tmp
                }).SelectMany(a => a.tmp.DefaultIfEmpty(), (a, x) => new
                {
                    a = a,
                    x = x
                }).Select(a => (a.a.eoc, a.x)).ToList();
                // Sets the flag on the provider's connector objects themselves. In the example, A
                // gets true and B gets false.
                foreach ((ExchangeOnlineInboundConnector exchangeOnlineConnector, EmailRouteConnectorsEntity emailRouteConnector) in connectorPairs)
                    exchangeOnlineConnector.IsEmailRouteAttached = (emailRouteConnector != null);
                // One element per pair, so a connector with two link rows for the same route would
                // appear twice. AttachToEmailRoute writes a row only when none exists, which keeps
                // one row per route and identity.
                return connectorPairs.Select(x => x.exchangeOnlineConnector).ToArray();
            }
        }

        /// <summary>
        /// Reads one inbound connector. This action does not set IsEmailRouteAttached, so that flag
        /// holds whatever the provider returns.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineInboundConnector GetInboundConnector([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetInboundConnector(itemId, identity);
        }

        /// <summary>
        /// Saves an inbound connector and links a newly created one to the email route.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetInboundConnector(
          [OrgItemId] int itemId,
          int emailRouteId,
          ExchangeOnlineInboundConnector connector)
        {
            // A null connector returns quietly, which looks to the caller the same as a successful
            // save.
            if (connector == null)
                return;
            // The provider save runs first. If it throws, the link step below is never reached, so
            // no route row is written for a failed save.
            _exchangeOnlineController.SetInboundConnector(itemId, connector);
            // A blank Identity marks a new connector. It has no identity yet, so the link is keyed
            // by its Name, and a blank Name leads AttachToEmailRoute to skip. A connector that
            // already has an Identity keeps its existing links, even if its name changes.
            if (string.IsNullOrWhiteSpace(connector.Identity))
                AttachToEmailRoute(itemId, emailRouteId, connector.Name);
        }

        /// <summary>
        /// Same flow as SetInboundConnector, but it saves only the enhanced-filter part through a
        /// different provider method. A new connector is still linked by Name.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void UpdateEnhancedFiltersInboundConnector(
          [OrgItemId] int itemId,
          int emailRouteId,
          ExchangeOnlineInboundConnector connector)
        {
            // Null input ends the call without saving or linking.
            if (connector == null)
                return;
            // Saves through the provider before any link is written.
            _exchangeOnlineController.UpdateEnhancedFiltersInboundConnector(itemId, connector);
            // Links by Name only when the connector had no Identity, as in SetInboundConnector.
            if (string.IsNullOrWhiteSpace(connector.Identity))
                AttachToEmailRoute(itemId, emailRouteId, connector.Name);
        }

        /// <summary>
        /// Records a link between a connector identity and an email route. It is also reachable as
        /// its own action.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void AttachToEmailRoute([OrgItemId] int itemId, int emailRouteId, string connectorIdentity)
        {
            // A blank identity returns without the ownership check and without touching the
            // database.
            if (!string.IsNullOrWhiteSpace(connectorIdentity))
            {
                // The route ownership check throws UnauthorizedAccessException before any context
                // is opened.
                CheckEmailRouteBelongsToOrganization(emailRouteId, itemId);
                using (EnterpriseServerContext context = _dbContextFactory.Create())
                {
                    // Checking for an existing row first makes repeated calls idempotent. A second
                    // call with the same route and identity finds the row and writes nothing.
                    if (!context.EmailRouteConnectors.Any(x => x.EmailRouteId == emailRouteId && x.ConnectorIdentity == connectorIdentity))
                    {
                        context.EmailRouteConnectors.Add(new EmailRouteConnectorsEntity()
                        {
                            ConnectorIdentity = connectorIdentity,
                            EmailRouteId = emailRouteId
                        });
                        // SaveChanges runs only when a row was added.
                        context.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the link between a connector identity and an email route, with the same
        /// blank-identity and ownership rules as AttachToEmailRoute.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void DeattachToEmailRoute([OrgItemId] int itemId, int emailRouteId, string connectorIdentity)
        {
            // A blank identity skips both the ownership check and the delete.
            if (!string.IsNullOrWhiteSpace(connectorIdentity))
            {
                // The ownership check runs before the database is touched, as in
                // AttachToEmailRoute.
                CheckEmailRouteBelongsToOrganization(emailRouteId, itemId);
                using (EnterpriseServerContext context = _dbContextFactory.Create())
                {
                    // FirstOrDefault finds at most one row. Because AttachToEmailRoute writes at
                    // most one row per pair, this removes the whole link.
                    EmailRouteConnectorsEntity routeConnectorsEntity = context.EmailRouteConnectors.FirstOrDefault(x => x.EmailRouteId == emailRouteId && x.ConnectorIdentity == connectorIdentity);
                    if (routeConnectorsEntity != null)
                    {
                        context.EmailRouteConnectors.Remove(routeConnectorsEntity);
                        // Nothing is saved when no matching link exists, so a missing link is not
                        // treated as an error.
                        context.SaveChanges();
                    }
                }
            }
        }

        // An email route belongs to the organization when the organization's package offers it.
        private void CheckEmailRouteBelongsToOrganization(int emailRouteId, int itemId)
        {
            // A missing organization falls back to package id 0 instead of throwing here. The
            // outcome then depends only on what the route lookup returns for that package.
            int packageId = _organizationController.GetOrganization(itemId)?.PackageId ?? 0;
            // != true rejects both a null route list and a list with no matching ID. Example: if
            // the package offers routes 3 and 5, route 5 passes and route 7 throws.
            if (_emailSecurityController.GetEmailSecurityRoutesByPackageId(packageId)?.Any(r => r.ID == emailRouteId) != true)
                throw new UnauthorizedAccessException($"Email route {emailRouteId} does not belong to organization {itemId}.");
        }

        /// <summary>
        /// Enables or disables an inbound connector by identity. Its email-route links stay as they
        /// are.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SetEnabledInboundConnector(
          [OrgItemId] int itemId,
          string identity,
          bool enabled)
        {
            _exchangeOnlineController.SetEnabledInboundConnector(itemId, identity, enabled);
        }

        /// <summary>
        /// Removes the connector in Exchange Online first, then deletes its link for the route.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.Delete)]
        public void RemoveInboundConnector(
          [OrgItemId] int itemId,
          int emailRouteId,
          string identity)
        {
            // If this provider call throws, the link row is kept, because the detach below never
            // runs.
            _exchangeOnlineController.RemoveInboundConnector(itemId, identity);
            // The route ownership check inside DeattachToEmailRoute runs only after the provider
            // removal. If that check throws, the connector is already gone and its link row
            // remains.
            DeattachToEmailRoute(itemId, emailRouteId, identity);
        }

        /// <summary>
        /// Lists outbound connectors. Outbound connectors have no email-route link handling in this
        /// class.
        /// </summary>
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.GetOutboundConnectorList(itemId);
        }

        /// <summary>
        /// Reads one outbound connector by identity.
        /// </summary>
        [AiExposed("Exchange Online (Microsoft 365) — Returns a single Exchange Online outbound connector by identity. Use this to load full connector properties before editing.")]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public ExchangeOnlineOutboundConnector GetOutboundConnector(
          [OrgItemId] int itemId,
          string identity)
        {
            return _exchangeOnlineController.GetOutboundConnector(itemId, identity);
        }

        /// <summary>
        /// Saves an outbound connector. Unlike the inbound save, it does no null check and writes
        /// no route link.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SetOutboundConnector(
          [OrgItemId] int itemId,
          ExchangeOnlineOutboundConnector connector)
        {
            _exchangeOnlineController.SetOutboundConnector(itemId, connector);
        }

        /// <summary>
        /// Updates a journaling rule; the identity argument and the rule object are both forwarded.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Journaling, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void UpdateJournalingRule(
          [OrgItemId] int itemId,
          string identity,
          ExchangeOnlineJournalingRule rule)
        {
            _exchangeOnlineController.UpdateJournalingRule(itemId, identity, rule);
        }

        /// <summary>
        /// Removes a journaling rule by identity, under Delete-level journaling permission.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Journaling, PeerRoles.RoleAccessType.Delete)]
        [HttpPost]
        public void RemoveJournalingRule([OrgItemId] int itemId, string identity)
        {
            _exchangeOnlineController.RemoveJournalingRule(itemId, identity);
        }

        /// <summary>
        /// Reads the mailbox's statistics by identity.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed("Exchange Online (Microsoft 365) — Returns mailbox statistics (item count, size, last logon) for the specified Exchange Online mailbox. Use this to display usage metrics for a mailbox.")]
        public ExchangeOnlineMailboxStatistics GetMailboxStatistics([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetMailboxStatistics(itemId, identity);
        }

        /// <summary>
        /// itemId comes last in this signature, after the account and signature ids. The route
        /// binds arguments by name, so the order matters only for callers in code.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_MobileDevices, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_MobileDevices_Signature, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SetMailboxSignature(
          int accountId,
          int emailSignatureId,
          [OrgItemId] int itemId)
        {
            // Checks the account's organization before any write. A check that throws prevents the
            // write below.
            _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            // Checks the signature's organization as well, so both ids must match itemId before
            // the write runs.
            _securityContext.CheckEmailSignatureBelongsToOrganization(emailSignatureId, itemId);
            // Reached only after both checks return.
            _exchangeOnlineController.SetMailBoxSignatureJustWriteToDb(accountId, emailSignatureId, itemId);
        }

        /// <summary>
        /// Only the signature id is checked here. The mailbox is given as an identity string and
        /// goes to the provider without an account ownership check in this method.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_MobileDevices, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_MobileDevices_Signature, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetMailBoxSignatureByAccountName([OrgItemId] int itemId, string identity, int emailSignatureId)
        {
            _securityContext.CheckEmailSignatureBelongsToOrganization(emailSignatureId, itemId);
            _exchangeOnlineController.SetMailBoxSignatureByAccountName(itemId, identity, emailSignatureId);
        }

        /// <summary>
        /// Checks both signature ids, then returns the provider task without awaiting it. A failed
        /// check throws before any task exists, while a provider failure surfaces when the task is
        /// awaited.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_MobileDevices, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_MobileDevices_Signature, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public Task SetMailBoxSignaturesByAccountName(
          [OrgItemId] int itemId,
          string identity,
          int emailSignatureId,
          int replySignatureId)
        {
            // The new-message signature is checked first; a failure here skips the reply signature
            // check.
            _securityContext.CheckEmailSignatureBelongsToOrganization(emailSignatureId, itemId);
            _securityContext.CheckEmailSignatureBelongsToOrganization(replySignatureId, itemId);
            return _exchangeOnlineController.SetMailBoxSignaturesByAccountName(itemId, identity, emailSignatureId, replySignatureId);
        }

        /// <summary>
        /// Id-based form of SetMailBoxSignaturesByAccountName. It runs three checks in order, for
        /// the account, the new-message signature and the reply signature, before the provider task
        /// is created.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_MobileDevices, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_MobileDevices_Signature, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public Task SetMailBoxSignaturesByAccountId(
          [OrgItemId] int itemId,
          int accountId,
          int emailSignatureId,
          int replySignatureId)
        {
            // Unlike the identity-based variant, this one can check the account against the
            // organization because it receives a numeric account id.
            _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            _securityContext.CheckEmailSignatureBelongsToOrganization(emailSignatureId, itemId);
            _securityContext.CheckEmailSignatureBelongsToOrganization(replySignatureId, itemId);
            return _exchangeOnlineController.SetMailBoxSignaturesByAccountId(itemId, accountId, emailSignatureId, replySignatureId);
        }

        /// <summary>
        /// Lists the mobile devices synchronised with the mailbox named by accountName.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed("Exchange Online (Microsoft 365) — Returns the mobile devices (phones, tablets) synchronized with the specified Exchange Online mailbox. Use this to list devices for ActiveSync management.")]
        public ExchangeOnlineMobileDevice[] GetMobileDevices([OrgItemId] int itemId, string accountName)
        {
            return _exchangeOnlineController.GetMobileDevices(itemId, accountName);
        }

        /// <summary>
        /// Reads one device by deviceId. The lookup is scoped by itemId and the device id, not by a
        /// mailbox.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineMobileDevice GetMobileDevice([OrgItemId] int itemId, string deviceId)
        {
            return _exchangeOnlineController.GetMobileDevice(itemId, deviceId);
        }

        /// <summary>
        /// Requests a remote wipe of the device. It is guarded only by the mailboxes write
        /// permission, the same permission as cancelling or removing.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void WipeDataFromDevice([OrgItemId] int itemId, string deviceId)
        {
            _exchangeOnlineController.WipeDataFromDevice(itemId, deviceId);
        }

        /// <summary>
        /// Cancels a pending remote wipe for the device.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void CancelRemoteWipeRequest([OrgItemId] int itemId, string deviceId)
        {
            _exchangeOnlineController.CancelRemoteWipeRequest(itemId, deviceId);
        }

        /// <summary>
        /// Removes the device entry by deviceId.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void RemoveDevice([OrgItemId] int itemId, string deviceId)
        {
            _exchangeOnlineController.RemoveDevice(itemId, deviceId);
        }

        /// <summary>
        /// Returns the organization's disk usage as an integer computed by the provider.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public int CalculateExchangeOnlineOrganizationDiskspace([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.CalculateExchangeOnlineOrganizationDiskspace(itemId);
        }

        /// <summary>
        /// The caller supplies archiveDatabase and litigationHoldEnabled. This action does not look
        /// them up, so they must match the mailbox for the result to describe it.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        [HttpPost]
        public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(
          [OrgItemId] int itemId,
          string identity,
          string archiveDatabase,
          bool litigationHoldEnabled)
        {
            return _exchangeOnlineController.GetMailboxStorageUsageDetailed(itemId, identity, archiveDatabase, litigationHoldEnabled);
        }

        /// <summary>
        /// Reads statistics for every mailbox in the organization from the data provider, not the
        /// Exchange Online controller.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed()]
        public List<ExchangeOnlineMailboxStorageUsageDetailedExtended> GetExchangeMailboxesStatistics([OrgItemId] int itemId)
        {
            // new bool?(true) has the same effect as passing true to the nullable parameter.
            return _dataProvider.GetExchangeMailboxesStatistics(itemId, new bool?(true));
        }

        /// <summary>
        /// Forwards the identity list as given. Unlike EnableArchiveForMultipleMailboxes, it does
        /// no empty check, de-duplication or ownership check here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void SetEmailSecurityForMultipleUsers(
          [OrgItemId] int itemId,
          List<string> identities,
          bool security,
          bool restoreDailyJournalEmailState)
        {
            _exchangeOnlineController.SetEmailSecurityForMultipleUsers(itemId, identities, security, restoreDailyJournalEmailState);
        }

        /// <summary>
        /// When restoreDailyJournalEmailState is omitted, the provider receives false. The
        /// provider's integer result is returned unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public int SetEmailSecurity(
          [OrgItemId] int itemId,
          string identity,
          bool security,
          bool restoreDailyJournalEmailState = false)
        {
            return _exchangeOnlineController.SetEmailSecurity(itemId, identity, security, restoreDailyJournalEmailState);
        }

        /// <summary>
        /// Reads whether email security is enabled for one identity.
        /// </summary>
        [AiExposed("Exchange Online (Microsoft 365) — Returns whether email security protection is enabled for the specified mailbox identity. Use this to check protection status before enabling or disabling.")]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool IsEmailSecurityEnabled([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.IsEmailSecurityEnabled(itemId, identity);
        }

        /// <summary>
        /// Applies the daily journal setting and its frequency to a list of identities in one
        /// provider call.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetDailyJournalEmailForMultipleUsers(
          [OrgItemId] int itemId,
          List<string> identities,
          bool enabled,
          EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            _exchangeOnlineController.SetDailyJournalEmailForMultipleUsers(itemId, identities, enabled, frequency);
        }

        /// <summary>
        /// Checks that every account belongs to the organization, then queues one job to enable
        /// archives for all of them.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public void EnableArchiveForMultipleMailboxes([OrgItemId] int itemId, List<int> accountIds, bool enableAutoExpandingArchive)
        {
            // A null or empty list returns before any check or queuing, so nothing is queued.
            if (accountIds == null || accountIds.Count == 0)
                return;

            // De-duplication means each id is checked and queued once. For example, 4, 4, 9
            // becomes 4, 9.
            List<int> distinctAccountIds = accountIds.Distinct().ToList();
            // Every id is checked before anything is queued. One id from another organization
            // stops the whole batch.
            foreach (int accountId in distinctAccountIds)
            {
                _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            }

            // The current user's id goes with the queued job, so the caller is recorded with the
            // work.
            _exchangeOnlineController.QueueEnableArchiveForMultipleMailboxes(itemId, distinctAccountIds, enableAutoExpandingArchive, _securityContext.User.UserId);
        }

        /// <summary>
        /// Turns on the daily journal email for one identity at the given frequency and returns the
        /// provider's integer.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public int EnableDailyJournalEmail(
          [OrgItemId] int itemId,
          string identity,
          EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            return _exchangeOnlineController.EnableDailyJournalEmail(itemId, identity, frequency);
        }

        /// <summary>
        /// Turns off the daily journal email for one identity.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public int DisableDailyJournalEmail([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.DisableDailyJournalEmail(itemId, identity);
        }

        /// <summary>
        /// dbCheckOnly defaults to false, so omitting it uses the provider's full check rather than
        /// the database-only path.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed("Exchange Online (Microsoft 365) — Returns whether daily journal email is enabled for the specified mailbox. Use this to check journaling status before enabling or disabling.")]
        public bool IsDailyJournalEmailEnabled([OrgItemId] int itemId, string identity, bool dbCheckOnly = false)
        {
            return _exchangeOnlineController.IsDailyJournalEmailEnabled(itemId, identity, dbCheckOnly);
        }

        /// <summary>
        /// Returns the recipient protection report for one identity.
        /// </summary>
        [AiExposed("Exchange Online (Microsoft 365) — Returns the recipient email-security protection report for the specified mailbox identity. Use this to view protection statistics and scan results.")]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetRecipientProtectionReport(itemId, identity);
        }

        /// <summary>
        /// Keyed by an ExchangeAccountId-marked account id instead of an organization id. Every
        /// action in the rule-instance group below follows this pattern.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public List<ExchangeOnlineMailboxRuleInstance> GetExchangeOnlineMailboxAssociatedRules(
          [ExchangeAccountId] int accountId)
        {
            return _exchangeOnlineController.GetExchangeOnlineMailboxAssociatedRules(accountId);
        }

        /// <summary>
        /// Passes true as a fixed third provider argument that the caller cannot change.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public int AssociateExchangeOnlineMailboxRules([ExchangeAccountId] int accountId, List<ExchangeOnlineAssociateMailboxRuleModel> rules)
        {
            return _exchangeOnlineController.AssociateExchangeOnlineMailboxRules(accountId, rules, true);
        }

        /// <summary>
        /// Dissociates rules given as an array of identity strings.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public int DissociateExchangeOnlineMailboxRules([ExchangeAccountId] int accountId, string[] rules)
        {
            return _exchangeOnlineController.DissociateExchangeOnlineMailboxRules(accountId, rules);
        }

        /// <summary>
        /// Reads one mailbox rule. itemId may be null or zero, as allowed by AllowZero.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(
          [OrgItemId(AllowZero = true)] int? itemId,
          int mailboxRuleId,
          bool isGlobalRule)
        {
            ExchangeOnlineMailboxRule exchangeOnlineRule = _exchangeOnlineController.GetExchangeOnlineMailboxRule(itemId, mailboxRuleId, isGlobalRule);
            // There are three outcomes. A null rule stays null. A rule with an ItemId the caller
            // cannot reach becomes null. A rule with access, or with no ItemId at all, is returned
            // unchanged.
            return exchangeOnlineRule?.ItemId.HasValue == true && !_securityContext.HasAccessToOrganization(exchangeOnlineRule.ItemId.Value) ? (ExchangeOnlineMailboxRule)null : exchangeOnlineRule;
        }

        /// <summary>
        /// Lists mailbox rules for a nullable organization id. The list is returned as the provider
        /// builds it.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public List<ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRules([OrgItemId(AllowZero = true)] int? itemId)
        {
            return _exchangeOnlineController.GetExchangeOnlineMailboxRules(itemId);
        }

        /// <summary>
        /// Counts the organization's rules. When includeExchangeGlobalRules is omitted, the
        /// provider receives false.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public int GetExchangeOnlineMailboxOrgRulesCount([OrgItemId(AllowZero = true)] int? itemId, bool includeExchangeGlobalRules = false)
        {
            return _exchangeOnlineController.GetExchangeOnlineMailboxOrgRulesCount(itemId, includeExchangeGlobalRules);
        }

        /// <summary>
        /// The rule object is the only input. No parameter carries an OrgItemId or
        /// ExchangeAccountId mark, and the body makes no check of its own.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.Create)]
        [HttpPost]
        public int AddExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            return _exchangeOnlineController.AddExchangeOnlineMailboxRule(mailboxRule);
        }

        /// <summary>
        /// Updates a rule from the object alone and returns the provider's integer.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public int UpdateExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            return _exchangeOnlineController.UpdateExchangeOnlineMailboxRule(mailboxRule);
        }

        /// <summary>
        /// Deletes a rule by numeric id alone. The method takes no organization argument.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public int DeleteExchangeOnlineMailboxRule(int mailboxRuleId)
        {
            return _exchangeOnlineController.DeleteExchangeOnlineMailboxRule(mailboxRuleId);
        }

        /// <summary>
        /// Creates a rule instance on the account from a rule definition.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.Create)]
        [HttpPost]
        public int CreateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, [ExchangeAccountId] int accountId)
        {
            return _exchangeOnlineController.CreateExchangeOnlineMailboxRuleInstance(mailboxRule, accountId);
        }

        /// <summary>
        /// Updates the account's rule instance named by identity.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public int UpdateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, [ExchangeAccountId] int accountId, string identity)
        {
            return _exchangeOnlineController.UpdateExchangeOnlineMailboxRuleInstance(mailboxRule, accountId, identity);
        }

        /// <summary>
        /// Reads one rule instance of the account by identity.
        /// </summary>
        [HttpPost]
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRuleInstance(
          [ExchangeAccountId] int accountId,
          string identity)
        {
            return _exchangeOnlineController.GetExchangeOnlineMailboxRuleInstance(accountId, identity);
        }

        /// <summary>
        /// Moves a rule instance by one position. true means up, which is the opposite of
        /// MoveTransportRule, whose flag means down.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public int MoveExchangeOnlineMailboxRule([ExchangeAccountId] int accountId, string identity, bool moveUp)
        {
            return _exchangeOnlineController.MoveExchangeOnlineMailboxRule(accountId, identity, moveUp);
        }

        /// <summary>
        /// Lists the message classifications available to mailbox rules in the organization.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineMailboxRuleMessageClassification[] GetExchangeOnlineMessageClassification(
          [OrgItemId] int itemId)
        {
            return _exchangeOnlineController.GetExchangeOnlineMessageClassification(itemId);
        }

        /// <summary>
        /// Reads the automatic flag of a mailbox rule.
        /// </summary>
        [HttpPost]
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public bool GetIsMailboxRuleAutomatic([OrgItemId] int itemId, int mailboxRuleId)
        {
            return _exchangeOnlineController.GetIsMailboxRuleAutomatic(itemId, mailboxRuleId);
        }

        /// <summary>
        /// Writes the automatic flag of a mailbox rule.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void SetIsMailboxRuleAutomatic([OrgItemId] int itemId, int mailboxRuleId, bool value)
        {
            _exchangeOnlineController.SetIsMailboxRuleAutomatic(itemId, mailboxRuleId, value);
        }

        /// <summary>
        /// Applies a rule to every mailbox. itemId may be null or zero, and isExchangeGlobalRule is
        /// forwarded as given.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void ExchangeOnlineMailboxRuleApplyToAll(
          int ruleId,
          [OrgItemId(AllowZero = true)] int? itemId,
          bool isExchangeGlobalRule)
        {
            _exchangeOnlineController.ExchangeOnlineMailboxRuleApplyToAll(ruleId, itemId, isExchangeGlobalRule);
        }

        /// <summary>
        /// Counterpart of ExchangeOnlineMailboxRuleApplyToAll, with the same arguments.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void ExchangeOnlineMailboxRuleRemoveFromAll(
          int ruleId,
          [OrgItemId(AllowZero = true)] int? itemId,
          bool isExchangeGlobalRule)
        {
            _exchangeOnlineController.ExchangeOnlineMailboxRuleRemoveFromAll(ruleId, itemId, isExchangeGlobalRule);
        }

        /// <summary>
        /// Enables a rule instance on the account and returns the provider's boolean.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public bool EnableMailboxRule([ExchangeAccountId] int accountId, string identity)
        {
            return _exchangeOnlineController.EnableMailboxRule(accountId, identity);
        }

        /// <summary>
        /// Disables a rule instance on the account.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool DisableMailboxRule([ExchangeAccountId] int accountId, string identity)
        {
            return _exchangeOnlineController.DisableMailboxRule(accountId, identity);
        }

        /// <summary>
        /// getOnlyBasicInfo defaults to true here, but to false in GetTransportRule. An omitted
        /// flag gives the list basic data and the single-rule read full data.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_TransportRules, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed("Exchange Online (Microsoft 365) — Returns the Exchange Online transport rules for the given organization. Use this to list mail flow rules; pass false for getOnlyBasicInfo to load full rule details.")]
        public List<ExchangeOnlineTransportRule> GetTransportRules([OrgItemId] int itemId, bool getOnlyBasicInfo = true)
        {
            return _exchangeOnlineController.GetTransportRules(itemId, getOnlyBasicInfo);
        }

        /// <summary>
        /// Reads one transport rule; full details unless getOnlyBasicInfo is passed as true.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_TransportRules, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed("Exchange Online (Microsoft 365) — Returns a single Exchange Online transport rule by identity. Use this to load full rule properties before editing.")]
        [HttpPost]
        public ExchangeOnlineTransportRule GetTransportRule(
          [OrgItemId] int itemId,
          string identity,
          bool getOnlyBasicInfo = false)
        {
            return _exchangeOnlineController.GetTransportRule(itemId, identity, getOnlyBasicInfo);
        }

        /// <summary>
        /// Creates a transport rule and returns the provider's string result.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.Create)]
        [HttpPost]
        public string CreateTransportRule(
          [OrgItemId] int itemId,
          ExchangeOnlineTransportRule rule)
        {
            return _exchangeOnlineController.CreateTransportRule(itemId, rule);
        }

        /// <summary>
        /// Updates a rule from the object alone and returns the provider's boolean.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool UpdateTransportRule([OrgItemId] int itemId, ExchangeOnlineTransportRule rule)
        {
            return _exchangeOnlineController.UpdateTransportRule(itemId, rule);
        }

        /// <summary>
        /// Removes a rule by identity and needs Delete-level classification permission.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.Delete)]
        public bool RemoveTransportRule([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.RemoveTransportRule(itemId, identity);
        }

        /// <summary>
        /// Enables a rule by identity.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool EnableTransportRule([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.EnableTransportRule(itemId, identity);
        }

        /// <summary>
        /// Disables a rule by identity.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool DisableTransportRule([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.DisableTransportRule(itemId, identity);
        }

        /// <summary>
        /// Moves a rule by one position. true means down.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool MoveTransportRule([OrgItemId] int itemId, string identity, bool moveDown)
        {
            return _exchangeOnlineController.MoveTransportRule(itemId, identity, moveDown);
        }

        /// <summary>
        /// Takes no organization id. Its Access attribute is limited to the Provider account type,
        /// as are the other template actions except GetGlobalTransportRuleTemplatesForImport.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects, AccountTypes = PeerPermContext.Provider)]
        [AiExposed("Exchange Online (Microsoft 365) — Lists the global transport rule templates available across organizations. Use this to see which mail-flow rule templates can be applied.")]
        [HttpPost]
        public List<GlobalExchangeOnlineTransportRuleTemplate> GetGlobalTransportRuleTemplates()
        {
            return _exchangeOnlineController.GetGlobalTransportRuleTemplates();
        }

        /// <summary>
        /// Unlike the other template actions, it takes an organization id and sets no AccountTypes
        /// restriction, so it is declared for organization-level callers.
        /// </summary>
        [AiExposed("Exchange Online (Microsoft 365) — Lists the global transport rule templates available for import into an organization. Use this to see which mail-flow rule templates can be imported.")]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public List<GlobalExchangeOnlineTransportRuleTemplateForImport> GetGlobalTransportRuleTemplatesForImport([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.GetGlobalTransportRuleTemplatesForImport(itemId);
        }

        /// <summary>
        /// Reads one global template by numeric id, with the Provider account-type restriction.
        /// </summary>
        [HttpPost]
        [AiExposed("Exchange Online (Microsoft 365) — Returns a single global transport rule template by id. Use this to inspect the rule definition a template would apply.")]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects, AccountTypes = PeerPermContext.Provider)]
        public GlobalExchangeOnlineTransportRuleTemplate GetGlobalTransportRuleTemplate(int id)
        {
            return _exchangeOnlineController.GetGlobalTransportRuleTemplate(id);
        }

        /// <summary>
        /// Adds a global template and returns the provider's integer.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.Provider)]
        public int AddGlobalTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplate template)
        {
            return _exchangeOnlineController.AddGlobalTransportRuleTemplate(template);
        }

        /// <summary>
        /// Updates a global template from the object alone.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects, AccountTypes = PeerPermContext.Provider)]
        [HttpPost]
        public void UpdateGlobalTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplate template)
        {
            _exchangeOnlineController.UpdateGlobalTransportRuleTemplate(template);
        }

        /// <summary>
        /// Deletes a global template by id.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.Delete, AccountTypes = PeerPermContext.Provider)]
        public void DeleteGlobalTransportRuleTemplate(int id)
        {
            _exchangeOnlineController.DeleteGlobalTransportRuleTemplate(id);
        }

        /// <summary>
        /// Imports the selected templates into the organization and returns one result item per
        /// template as the provider reports it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_ClassificationAsACondition, PeerRoles.RoleAccessType.Create)]
        public List<ImportGlobalExchangeOnlineTransportRuleResultItem> ImportGlobalTransportRuleTemplates([OrgItemId] int itemId, int[] templateIds)
        {
            return _exchangeOnlineController.ImportGlobalTransportRuleTemplates(itemId, templateIds);
        }

        /// <summary>
        /// Lists dynamic distribution groups. This action and the ones below it use the
        /// MailboxPlanDistributionLists permission, not the distribution-group permission.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public List<ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroups([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.GetExchangeOnlineDynamicDistributionGroups(itemId);
        }

        /// <summary>
        /// Reads one dynamic distribution group by identity.
        /// </summary>
        [HttpPost]
        [AiExposed()]
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetExchangeOnlineDynamicDistributionGroup(itemId, identity);
        }

        /// <summary>
        /// Creates a dynamic distribution group and returns the provider's string result.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.Create)]
        [HttpPost]
        public string CreateExchangeOnlineDynamicDistributionGroup([OrgItemId] int itemId, ExchangeOnlineDynamicDistributionGroup group)
        {
            return _exchangeOnlineController.CreateExchangeOnlineDynamicDistributionGroup(itemId, group);
        }

        /// <summary>
        /// Updates a dynamic group from the object alone and returns the provider's boolean.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public bool UpdateExchangeOnlineDynamicDistributionGroup([OrgItemId] int itemId, ExchangeOnlineDynamicDistributionGroup group)
        {
            return _exchangeOnlineController.UpdateExchangeOnlineDynamicDistributionGroup(itemId, group);
        }

        /// <summary>
        /// Removes a dynamic group by identity.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.Delete)]
        [HttpPost]
        public bool RemoveExchangeOnlineDynamicDistributionGroup([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.RemoveExchangeOnlineDynamicDistributionGroup(itemId, identity);
        }

        /// <summary>
        /// Reads the dynamic group's mail tip section. The update actions for each section below
        /// return a boolean and take only the section object.
        /// </summary>
        [AiExposed("Exchange Online (Microsoft 365) — Returns the mail tip configuration for the specified dynamic distribution group. Use this to read the custom mail tip text shown to senders.")]
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetDynamicDistributionGroupMailTip(itemId, identity);
        }

        /// <summary>
        /// Writes the mail tip section. The object carries the group's identity, since the method
        /// takes no identity argument.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool UpdateDynamicDistributionGroupMailTip([OrgItemId] int itemId, ExchangeOnlineDynamicDistributionGroupMailTip group)
        {
            return _exchangeOnlineController.UpdateDynamicDistributionGroupMailTip(itemId, group);
        }

        /// <summary>
        /// Reads the delivery management section of a dynamic group.
        /// </summary>
        [HttpPost]
        [AiExposed("Exchange Online (Microsoft 365) — Returns the delivery management settings (who can send mail to the group) for the specified dynamic distribution group. Use this to read delivery restrictions before editing.")]
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetDynamicDistributionGroupDeliveryManagement(itemId, identity);
        }

        /// <summary>
        /// Writes the delivery management section.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool UpdateDynamicDistributionGroupDeliveryManagement([OrgItemId] int itemId, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
        {
            return _exchangeOnlineController.UpdateDynamicDistributionGroupDeliveryManagement(itemId, group);
        }

        /// <summary>
        /// Reads the delegation section of a dynamic group.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed("Exchange Online (Microsoft 365) — Returns the delegation settings (send-as, send-on-behalf) for the specified dynamic distribution group. Use this to review delegated senders before modifying them.")]
        [HttpPost]
        public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetDynamicDistributionGroupDelegation(itemId, identity);
        }

        /// <summary>
        /// Writes the delegation section.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool UpdateDynamicDistributionGroupDelegation([OrgItemId] int itemId, ExchangeOnlineDynamicDistributionGroupDelegation group)
        {
            return _exchangeOnlineController.UpdateDynamicDistributionGroupDelegation(itemId, group);
        }

        /// <summary>
        /// Reads the message approval section of a dynamic group.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed("Exchange Online (Microsoft 365) — Returns the message approval (moderation) settings for the specified dynamic distribution group. Use this to read moderators and approval rules before editing.")]
        public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetDynamicDistributionGroupMessageApproval(itemId, identity);
        }

        /// <summary>
        /// Writes the message approval section.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool UpdateDynamicDistributionGroupMessageApproval([OrgItemId] int itemId, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
        {
            return _exchangeOnlineController.UpdateDynamicDistributionGroupMessageApproval(itemId, group);
        }

        /// <summary>
        /// Reads the email options section of a dynamic group.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        [AiExposed("Exchange Online (Microsoft 365) — Returns the email options (primary and proxy addresses) for the specified dynamic distribution group. Use this to view group addresses before editing.")]
        public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetDynamicDistributionGroupEmailOptions(itemId, identity);
        }

        /// <summary>
        /// Writes the email options section.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool UpdateDynamicDistributionGroupEmailOptions([OrgItemId] int itemId, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            return _exchangeOnlineController.UpdateDynamicDistributionGroupEmailOptions(itemId, group);
        }

        /// <summary>
        /// Lists the recipients the dynamic group currently resolves to.
        /// </summary>
        [AiExposed()]
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_MailboxPlanDistributionLists, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        public List<DynamicDistributionGroupRecipient> GetDynamicDistributionGroupRecipients([OrgItemId] int itemId, string identity)
        {
            return _exchangeOnlineController.GetDynamicDistributionGroupRecipients(itemId, identity);
        }

        /// <summary>
        /// Keyed by a PackageId-marked package id rather than an organization. It declares
        /// UnrestrictedAccess with a reason text instead of an Access permission.
        /// </summary>
        [UnrestrictedAccess("Secured by Package Id")]
        [AiExposed()]
        [HttpPost]
        public bool IsExchangeOnlineExists([PackageId] int packageId)
        {
            return _exchangeOnlineController.IsExchangeOnlineExists(packageId);
        }

        /// <summary>
        /// Takes no organization or package id, so nothing in this action scopes the cache clearing
        /// to one organization.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public void ClearExpiredItemsOfCache()
        {
            _exchangeOnlineController.ClearExpiredItemsOfCache();
        }

        /// <summary>
        /// Returns how many runspace items the provider currently holds in its cache, with no id
        /// argument.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [AiExposed()]
        public int CountOfCachedRunspaceItems()
        {
            return _exchangeOnlineController.CountOfCachedRunspaceItems();
        }

        /// <summary>
        /// A check-style action that declares the mailboxes write permission. It passes false as a
        /// fixed fourth provider argument.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool Microsoft365SecuritySafeLinksSettingsIsConfigured([OrgItemId] int itemId, string[] domains, string[] doNotRewriteUrls)
        {
            return _exchangeOnlineController.Microsoft365SecuritySafeLinksSettingsIsConfigured(itemId, domains, doNotRewriteUrls, false);
        }

        /// <summary>
        /// Applies the SafeLinks configuration for the given domains and do-not-rewrite URLs.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void Microsoft365SecuritySafeLinksSettingsConfigure([OrgItemId] int itemId, string[] domains, string[] doNotRewriteUrls)
        {
            _exchangeOnlineController.Microsoft365SecuritySafeLinksSettingsConfigure(itemId, domains, doNotRewriteUrls);
        }

        /// <summary>
        /// Checks the SafeLinks license by package id, under UnrestrictedAccess like
        /// IsExchangeOnlineExists.
        /// </summary>
        [UnrestrictedAccess("Secured by Package Id")]
        [HttpPost]
        public bool Microsoft365SecuritySafeLinksLicenseExists([PackageId] int packageId)
        {
            return _exchangeOnlineController.Microsoft365SecuritySafeLinksLicenseExists(packageId);
        }

        /// <summary>
        /// Compares the organization's spam filtering with the given configs, at read level.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool Microsoft365SecuritySpamFilteringSettingsIsConfigured(
          [OrgItemId] int itemId,
          EsEoSpamFilteringConfigs esEoSpamFilteringConfigs)
        {
            return _exchangeOnlineController.Microsoft365SecuritySpamFilteringSettingsIsConfigured(itemId, esEoSpamFilteringConfigs);
        }

        /// <summary>
        /// Applies the spam filtering configs at write level.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void Microsoft365SecuritySpamFilteringSettingsConfigure(
          [OrgItemId] int itemId,
          EsEoSpamFilteringConfigs esEoSpamFilteringConfigs)
        {
            _exchangeOnlineController.Microsoft365SecuritySpamFilteringSettingsConfigure(itemId, esEoSpamFilteringConfigs);
        }

        /// <summary>
        /// Forwards both identities and the automapping flag in their declared order and returns
        /// the provider's boolean.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool AddMailboxPermissionFullAccess([OrgItemId] int itemId, string accessForIdentity, string accessByIdentity, bool automapping)
        {
            return _exchangeOnlineController.AddMailboxPermissionFullAccess(itemId, accessForIdentity, accessByIdentity, automapping);
        }

        /// <summary>
        /// Awaits the provider, so an exception while hiding the mailbox is rethrown from this
        /// action.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public async Task HideMailboxFromAddressLists([OrgItemId] int itemId, string identity)
        {
            await _exchangeOnlineController.HideMailboxFromAddressLists(itemId, identity);
        }

        /// <summary>
        /// The organization parameter is named orgItemId here and in the disclaimer actions that
        /// follow. The create flag is forwarded as given. Three Access attributes are declared:
        /// mailbox write, disclaimer create and disclaimer write.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.Exchange365_DisclaimerManagement, PeerRoles.RoleAccessType.Create)]
        [Access(PeerPerm.Exchange365_DisclaimerManagement, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public async Task SetDisclaimer([OrgItemId] int orgItemId, ExchangeDisclaimer disclaimer, bool create)
        {
            await _exchangeOnlineController.SetDisclaimer(orgItemId, disclaimer, create);
        }

        /// <summary>
        /// Adds an account to a disclaimer by numeric ids. No ownership check is made in this
        /// method.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.Exchange365_DisclaimerManagement, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public async Task AddDisclaimerMember([OrgItemId] int orgItemId, int accountId, int disclaimerId)
        {
            await _exchangeOnlineController.AddDisclaimerMember(orgItemId, accountId, disclaimerId);
        }

        /// <summary>
        /// Removes an account from a disclaimer by the same ids.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.Exchange365_DisclaimerManagement, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public async Task RemoveDisclaimerMember([OrgItemId] int orgItemId, int accountId, int disclaimerId)
        {
            await _exchangeOnlineController.RemoveDisclaimerMember(orgItemId, accountId, disclaimerId);
        }

        /// <summary>
        /// Deletes a disclaimer by id under the disclaimer Delete permission.
        /// </summary>
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [Access(PeerPerm.Exchange365_DisclaimerManagement, PeerRoles.RoleAccessType.Delete)]
        [HttpPost]
        public async Task RemoveDisclaimer([OrgItemId] int orgItemId, int disclaimerId)
        {
            await _exchangeOnlineController.RemoveDisclaimer(orgItemId, disclaimerId);
        }

        /// <summary>
        /// Saves the organization's disclaimer settings. updateAccountsWithoutDisclaimer is
        /// forwarded as given.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ExchangeOnline_Mailboxes, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        public async Task UpdateOrganizationEmailDisclaimerSettings(
          [OrgItemId] int itemId,
          ExchangeDisclaimerSettings settings,
          bool updateAccountsWithoutDisclaimer)
        {
            await _exchangeOnlineController.UpdateOrganizationEmailDisclaimerSettings(itemId, settings, updateAccountsWithoutDisclaimer);
        }

        /// <summary>
        /// Standard protection actions use the malware filter policy permission family instead of
        /// the Exchange Online mailbox permissions.
        /// </summary>
        [Access(PeerPerm.Exchange_ConfigurationMalwareFilterPolicy, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool Microsoft365SecurityStandardProtectionSettingsIsConfigured([OrgItemId] int itemId, EsEoStandardProtectionPolicyConfigs configs)
        {
            return _exchangeOnlineController.Microsoft365SecurityStandardProtectionSettingsIsConfigured(itemId, configs);
        }

        /// <summary>
        /// Applies the standard protection configs at write level.
        /// </summary>
        [Access(PeerPerm.Exchange_ConfigurationMalwareFilterPolicy, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public void Microsoft365SecurityStandardProtectionSettingsConfigure([OrgItemId] int itemId, EsEoStandardProtectionPolicyConfigs configs)
        {
            _exchangeOnlineController.Microsoft365SecurityStandardProtectionSettingsConfigure(itemId, configs);
        }

        /// <summary>
        /// Takes a PackageId-marked package id under a write-level Access attribute. The SafeLinks
        /// license check, by contrast, uses UnrestrictedAccess.
        /// </summary>
        [Access(PeerPerm.Exchange_ConfigurationMalwareFilterPolicy, PeerRoles.RoleAccessType.WriteStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool Microsoft365SecurityStandardProtectionPolicyLicenseExists([PackageId] int packageId)
        {
            return _exchangeOnlineController.Microsoft365SecurityStandardProtectionPolicyLicenseExists(packageId);
        }

        /// <summary>
        /// Reads whether the standard protection policy has been initialized for the organization.
        /// </summary>
        [Access(PeerPerm.Exchange_ConfigurationMalwareFilterPolicy, PeerRoles.RoleAccessType.ReadStatisticsAndSettingsObjects)]
        [HttpPost]
        public bool Microsoft365SecurityStandardProtectionPolicyInitialized([OrgItemId] int itemId)
        {
            return _exchangeOnlineController.Microsoft365SecurityStandardProtectionPolicyInitialized(itemId);
        }
    }
}
