/*
 * Exposes mailbox-hosting operations as authenticated POST endpoints. Each endpoint declares one
 * or more permission requirements, and almost every one forwards its arguments unchanged to the
 * injected IExchangeServerController. Some actions add their own checks through the shared
 * SecurityContext. Lookups keyed by a login, account name or external identity fetch the record
 * first and return null when its organization is not accessible. List endpoints pass each result
 * through a per-request organization filter. Signature endpoints confirm that the account and
 * signature belong to the given organization before delegating. Mailbox plans and retention tags
 * use private helpers that separate read visibility from write ownership and throw
 * UnauthorizedAccessException with one shared message when access is denied.
 */
using TalleRex.Base.Defer;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Authorize applies to every action here. The route template builds each path from the
    /// controller name and the method name, so renaming a public method changes the URL that
    /// clients post to, for example esExchangeServer/GetAccount.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esExchangeServerController : ControllerBase
    {
        private readonly Defer<IBackgroundController> _backgroundController;
        /// <summary>
        /// These services are set once by the constructor and only read afterwards. _dataProvider
        /// and _taskManager are handed only to the static transport-rule priority helper; every
        /// other action goes through _exchangeServerController.
        /// </summary>
        private readonly IDataProvider _dataProvider;
        private readonly IExchangeServerController _exchangeServerController;
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Every check in this class asks this context three questions: IsAdministrator,
        /// HasAccessToOrganization, and the per-request filter from CreateOrgAccessFilter. It also
        /// runs the Check*BelongsToOrganization guards, which stop an action by throwing rather
        /// than by returning a value.
        /// </summary>
        private readonly SecurityContext _securityContext;
        /// <summary>
        /// Every mailbox-plan and retention-tag denial throws with this one text. A caller
        /// therefore cannot tell whether the object was missing, had a zero id, or belonged to
        /// another organization.
        /// </summary>
        private const string RetentionAccessDeniedMessage = "Access to the retention policy tag or mailbox plan is denied.";

        /// <summary>
        /// All five dependencies are supplied through the constructor and stored as they are. No
        /// argument is validated here, so each one is assumed to be usable for the lifetime of the
        /// request.
        /// </summary>
        public esExchangeServerController(IExchangeServerController exchangeServerController,
                                          ITaskManager taskManager,
                                          IDataProvider dataProvider,
                                          Defer<IBackgroundController> backgroundController,
                                          SecurityContext securityContext)
        {
            _securityContext = securityContext;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
            _backgroundController = backgroundController;
            _exchangeServerController = exchangeServerController;
        }

        /// <summary>
        /// The three lookups that follow share the environment read permission. They pass itemId
        /// through unchanged and add no check beyond the declared permission.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Read)]
        [AiExposedAttribute("On-premises Exchange Server — Returns available RMS (Rights Management Service) templates for the given on-premises Exchange organization. Use this to populate template selectors for transport rules.")]
        public List<ExchangeRMSTemplate> GetRMSTemplate([OrgItemId] int itemId)
        {
            // The controller's list is returned exactly as received, including when it is empty or
            // null.
            return _exchangeServerController.GetRMSTemplate(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Read)]
        [AiExposedAttribute("On-premises Exchange Server — Returns Office Message Encryption configurations for the given on-premises Exchange organization. Use this to populate OME selectors in transport rule editors.")]
        public List<ExchangeOMEConfiguration> GetOMEConfiguration([OrgItemId] int itemId)
        {
            return _exchangeServerController.GetOMEConfiguration(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Read)]
        [AiExposedAttribute("On-premises Exchange Server — Returns data classification types for the given on-premises Exchange organization. Use this to populate classification selectors in transport rules.")]
        public List<ExchangeDataClassification> GetDataClassification([OrgItemId] int itemId)
        {
            return _exchangeServerController.GetDataClassification(itemId);
        }

        /// <summary>
        /// This lookup is the only one here gated by the transport-page permission rather than the
        /// environment permission. Changing that attribute changes which roles can see connectors.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_transport_page, RoleAccessType.Read)]
        [AiExposedAttribute("On-premises Exchange Server — Returns the outbound connectors configured for the given on-premises Exchange organization. Use this to review smart-host and delivery routing connectors.")]
        public List<ExchangeOutboundConnector> GetOutboundConnector([OrgItemId] int itemId)
        {
            return _exchangeServerController.GetOutboundConnector(itemId);
        }

        /// <summary>
        /// Takes the same arguments as GetExchangeOrganizationsPaged below but returns an untyped
        /// DataSet. Neither action checks the filter or sort column names, startRow or maximumRows;
        /// all of them are forwarded as received.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Read)]
        public DataSet GetRawExchangeOrganizationsPaged([PackageId(false)] int packageId, bool recursive,
                                                        string filterColumn, string filterValue, string sortColumn,
                                                        int startRow, int maximumRows)
        {
            // Arguments are passed in declaration order. The filterColumn/filterValue/sortColumn
            // strings sit next to each other, so swapping two of them would still compile while
            // producing a different query.
            return _exchangeServerController.GetRawExchangeOrganizationsPaged(packageId, recursive, filterColumn,
                                                                              filterValue, sortColumn, startRow,
                                                                              maximumRows);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Read)]
        [AiExposed]
        public OrganizationsPaged GetExchangeOrganizationsPaged([PackageId(false)] int packageId, bool recursive,
                                                                string filterColumn, string filterValue,
                                                                string sortColumn, int startRow,
                                                                int maximumRows)
        {
            // The typed result wraps the page the controller builds. Paging values such as
            // startRow 0 and maximumRows 20 reach the controller untouched.
            return _exchangeServerController.GetExchangeOrganizationsPaged(packageId, recursive, filterColumn,
                                                                           filterValue, sortColumn, startRow,
                                                                           maximumRows);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Read)]
        [AiExposed]
        public List<Organization> GetExchangeOrganizations([PackageId(false)] int packageId, bool recursive)
        {
            // The recursive flag is forwarded as given. This action applies no organization filter
            // of its own to the returned list.
            return _exchangeServerController.GetExchangeOrganizations(packageId, recursive);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Read)]
        public Organization GetOrganization([OrgItemId] int itemId)
        {
            // The second argument is always false for this endpoint, so callers cannot choose that
            // option through this route.
            return _exchangeServerController.GetOrganization(itemId, false);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Read)]
        [AiExposed]
        public Organization GetOrganizationByLogin(string login)
        {
            // The login string goes straight to the controller, and whatever it returns, including
            // null, goes back to the caller.
            return _exchangeServerController.GetOrganizationByLogin(login);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Read)]
        [AiExposed]
        public Organization GetOrganizationByDeviceGuid([DeviceGuid] Guid deviceGuid)
        {
            // The device Guid parameter carries its own parameter attribute. The body forwards it
            // without further checks.
            return _exchangeServerController.GetOrganizationByDeviceGuid(deviceGuid);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        public OrganizationStatistics GetOrganizationStatistics([OrgItemId] int itemId)
        {
            // Two permission attributes are declared on this action. The body itself is a plain
            // pass-through of the organization item id.
            return _exchangeServerController.GetOrganizationStatistics(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_settings, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_advanced, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_globaladdressbook, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_go_to_ds, RoleAccessType.Read)]
        public OrganizationStatistics GetOrganizationStatisticsByOrganization([OrgItemId] int itemId)
        {
            // Six permission requirements are declared here. The body adds nothing to them and
            // returns the controller's statistics unchanged.
            return _exchangeServerController.GetOrganizationStatisticsByOrganization(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Delete)]
        public int DeleteOrganization([OrgItemId] int itemId)
        {
            // The integer result from the controller is returned without interpretation, so its
            // meaning is defined by the callee.
            return _exchangeServerController.DeleteOrganization(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Read)]
        [AiExposed]
        public Organization GetOrganizationStorageLimits([OrgItemId] int itemId)
        {
            // This read shares the view permission with GetOrganization. It returns an
            // Organization object carrying the limits rather than a dedicated limits type.
            return _exchangeServerController.GetOrganizationStorageLimits(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Write)]
        public int SetOrganizationStorageLimits([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
                                                int issueWarningKB, int prohibitSendKB, int prohibitSendReceiveKB,
                                                int keepDeletedItemsDays, bool applyToMailboxes)
        {
            // The three size thresholds and the retention days are forwarded without range or
            // ordering checks. For example, a warning of 5000 with a prohibit-send of 4000 reaches
            // the controller exactly as sent. applyToMailboxes is passed through as well.
            return _exchangeServerController.SetOrganizationStorageLimits(itemId, issueWarningKB, prohibitSendKB,
                                                                          prohibitSendReceiveKB,
                                                                          keepDeletedItemsDays, applyToMailboxes);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeItemStatistics[] GetMailboxesStatistics([OrgItemId] int itemId)
        {
            // A fixed true is supplied as the second argument, so every call through this route
            // uses the same option.
            return _exchangeServerController.GetMailboxesStatistics(itemId, true);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns storage statistics (size, item count, last logon) for a specific mailbox in the given Exchange organization. Use this to check individual mailbox quota consumption.")]
        public ExchangeMailboxStatistics
            GetMailboxStatistics([OrgItemId] int itemId, int accountId)
        {
            // Statistics for one account are looked up by organization item id and account id
            // together. The account id is not checked against the organization here.
            return _exchangeServerController.GetMailboxStatistics(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_cancalculatediskspace, RoleAccessType.Read)]
        public int CalculateOrganizationDiskspace([OrgItemId] int itemId)
        {
            // Gated by its own disk-space permission instead of the general view permission. The
            // integer result is passed back unchanged.
            return _exchangeServerController.CalculateOrganizationDiskspace(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mobile_devices, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeActiveSyncPolicy GetActiveSyncPolicy([OrgItemId] int itemId)
        {
            // Returns the controller's policy object for the organization as is, including null.
            return _exchangeServerController.GetActiveSyncPolicy(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mobile_devices, RoleAccessType.Write)]
        public int SetActiveSyncPolicy([OrgItemId] int itemId, bool allowNonProvisionableDevices,
                                       bool attachmentsEnabled, int maxAttachmentSizeKB, bool uncAccessEnabled,
                                       bool wssAccessEnabled, bool devicePasswordEnabled,
                                       bool alphanumericPasswordRequired, bool passwordRecoveryEnabled,
                                       bool deviceEncryptionEnabled, bool allowSimplePassword,
                                       int maxPasswordFailedAttempts,
                                       int minPasswordLength,
                                       int inactivityLockMin, int passwordExpirationDays,
                                       int passwordHistory, int refreshInteval)
        {
            // Seventeen positional arguments are forwarded in exactly the declared order, and many
            // of them share a type. Adding or reordering a parameter must be mirrored here: two
            // adjacent bools or ints swapped would compile silently and set the wrong policy
            // field.
            return _exchangeServerController.SetActiveSyncPolicy(itemId, allowNonProvisionableDevices,
                                                                 attachmentsEnabled, maxAttachmentSizeKB,
                                                                 uncAccessEnabled, wssAccessEnabled,
                                                                 devicePasswordEnabled,
                                                                 alphanumericPasswordRequired, passwordRecoveryEnabled,
                                                                 deviceEncryptionEnabled, allowSimplePassword,
                                                                 maxPasswordFailedAttempts,
                                                                 minPasswordLength,
                                                                 inactivityLockMin, passwordExpirationDays,
                                                                 passwordHistory, refreshInteval);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Read, AccountTypes = PeerPermContext.ResellerUser)]
        [AiExposed]
        public List<ExchangeOrganizationExt> GetAllExchangeOrganizations()
        {
            // The access filter is created once and then called for each organization's ItemId.
            // ToList evaluates it before the action returns, so the delegate is not run later
            // during serialization. An empty source yields an empty list.
            Func<int, bool> canAccess = _securityContext.CreateOrgAccessFilter();
            return _exchangeServerController.GetAllExchangeOrganizations()
                .Where(o => canAccess(o.ItemId))
                .ToList();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_advanced, RoleAccessType.Write)]
        public int AddAcceptedDomain([OrgItemId] int itemId, int domainId)
        {
            // The domain id is paired with the organization item id and forwarded. The action does
            // not confirm that the domain belongs to that organization.
            return _exchangeServerController.AddAcceptedDomain(itemId, domainId);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_view, RoleAccessType.Read, AccountTypes = PeerPermContext.ResellerUser)]
        public string GetAutodiscoverRedirectServerFqdn([OrgItemId] int itemId)
        {
            // The ResellerUser account-type setting widens the permission attribute's scope for
            // this read. The body is a plain pass-through.
            return _exchangeServerController.GetAutodiscoverRedirectServerFqdn(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_advanced, RoleAccessType.Read, AccountTypes = PeerPermContext.ResellerUser)]
        [AiExposed("On-premises Exchange Server — Returns server information for the Exchange server hosting the given organization. Use this to determine the Exchange version, domain, and server capabilities.")]
        public ServerInfo GetServerInfo([OrgItemId] int itemId)
        {
            // Server details are looked up by the organization's item id and returned as the
            // controller produces them.
            return _exchangeServerController.GetServerInfo(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_advanced, RoleAccessType.Delete)]
        public int DeleteAuthoritativeDomain([OrgItemId] int itemId, int domainId)
        {
            // Deletion of a domain from an organization needs the advanced Delete permission. The
            // result code is returned unchanged.
            return _exchangeServerController.DeleteAuthoritativeDomain(itemId, domainId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeAccountsPaged
            GetAccountsPaged([OrgItemId] int itemId, string accountTypes, string filterColumn, string filterValue,
                             string sortColumn, int startRow, int maximumRows, bool archiving, int organizationLocationId,
                             bool populateEmailSecurity = false)
        {
            // populateEmailSecurity defaults to false, so a caller who omits it gets the lighter
            // result. The remaining filter, sort, paging and location arguments pass through in
            // order.
            return _exchangeServerController.GetAccountsPaged(itemId, accountTypes, filterColumn, filterValue, sortColumn,
                startRow, maximumRows, archiving, organizationLocationId, populateEmailSecurity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public List<ExchangeAccount> GetAccounts([OrgItemId] int itemId, ExchangeAccountType accountType)
        {
            // A fixed true is passed as the third argument, so every caller of this route gets the
            // same behaviour from the controller.
            return _exchangeServerController.GetAccounts(itemId, accountType, true);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public List<ExchangeAccount> GetExchangeAccountByMailboxPlanId([OrgItemId] int itemId, int mailboxPlanId)
        {
            // Accounts returned for the plan are kept only when the caller can access each
            // account's own ItemId. For example, if the plan is shared and the controller returns
            // accounts from organizations 5 and 9, a caller limited to 5 sees only those from 5.
            Func<int, bool> canAccess = _securityContext.CreateOrgAccessFilter();
            return _exchangeServerController.GetExchangeAccountByMailboxPlanId(itemId, mailboxPlanId)
                .Where(a => canAccess(a.ItemId))
                .ToList();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Searches Exchange accounts in the given organization by type and filter criteria. Use this to find accounts for assignment in permission editors or delegation pickers.")]
        public List<ExchangeAccount> SearchAccounts([OrgItemId] int itemId, [UserId] int userId, bool includeMailboxes,
                                                    bool includeSharedMailboxes, bool includeContacts,
                                                    bool includeDistributionLists, bool includeRooms,
                                                    bool includeEquipment, bool includeSecurityGroups,
                                                    string filterColumn, string filterValue, string sortColumn)
        {
            // The seven include flags map one-to-one, in order, onto the controller's arguments.
            // All of them are bools, so their order must be kept exactly when editing either
            // signature.
            return _exchangeServerController.SearchAccounts(itemId, userId, includeMailboxes, includeSharedMailboxes,
                                                            includeContacts, includeDistributionLists, includeRooms,
                                                            includeEquipment, includeSecurityGroups, filterColumn,
                                                            filterValue, sortColumn);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public List<ExchangeAccount> SearchAccountsByTypes([OrgItemId] int itemId, ExchangeAccountType[] types,
                                                           string filterColumn,
                                                           string filterValue, string sortColumn)
        {
            // The types array is forwarded as received, so a null or empty array is left for the
            // controller to handle.
            return _exchangeServerController.SearchAccountsByTypes(itemId, types, filterColumn, filterValue, sortColumn);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns a single Exchange account by its numeric account ID within the given organization. Use this to retrieve full account details when you have the account ID.")]
        public ExchangeAccount GetAccount([OrgItemId] int itemId, int accountId)
        {
            // Fetches with a fixed false third argument. The access decision below uses the
            // account's own ItemId rather than the itemId parameter, so the organization the
            // record actually belongs to is what counts.
            ExchangeAccount account = _exchangeServerController.GetAccount(itemId, accountId, false);
            // A missing account and an account in an organization the caller cannot access both
            // produce null, so the response does not reveal whether the id exists.
            if (account == null || !_securityContext.HasAccessToOrganization(account.ItemId))
            {
                return null;
            }
            return account;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void UpdateAccountStatus(string userPrincipalName, ExchangeAccountStatus status)
        {
            // Administrators skip the lookup below and update directly by name. Everyone else must
            // first resolve the name to an account they are allowed to reach.
            if (!_securityContext.IsAdministrator)
            {
                Func<int, bool> canAccess = _securityContext.CreateOrgAccessFilter();
                // The same principal name can match several accounts. The first one whose ItemId
                // passes the filter is chosen, so with matches in organizations 3 and 8 and access
                // to 8 only, the account in 8 is updated.
                ExchangeAccount account = _exchangeServerController.GetAccountsByAccountName(userPrincipalName)
                    .FirstOrDefault(a => canAccess(a.ItemId));
                if (account == null)
                {
                    // Reached both when no account has that name and when none of the matches is
                    // accessible, so the two cases look identical to the caller.
                    throw new UnauthorizedAccessException("Access to the account is denied.");
                }
                // The resolved account object is passed instead of the name. This keeps the update
                // on the account that passed the filter rather than on another one sharing the
                // name.
                _exchangeServerController.UpdateAccountStatus(account, status);
                return;
            }
            // For administrators the name itself is forwarded, and the controller decides which
            // account or accounts it refers to.
            _exchangeServerController.UpdateAccountStatus(userPrincipalName, status);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeAccount GetAccountByAccountNameWithoutItemId(string accountName)
        {
            // The lookup has no organization argument, so the organization is known only after the
            // fetch. The check below then applies it to the returned record.
            ExchangeAccount account = _exchangeServerController.GetAccountByAccountName(accountName);
            if (account == null || !_securityContext.HasAccessToOrganization(account.ItemId))
            {
                return null;
            }
            return account;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public FullExchangeAccount GetUserByAccountName(string accountName)
        {
            FullExchangeAccount account = _exchangeServerController.GetUserByAccountName(accountName);
            // This type exposes ItemID rather than ItemId, so the organization check reads that
            // property. A missing or inaccessible account becomes null.
            if (account == null || !_securityContext.HasAccessToOrganization(account.ItemID))
            {
                return null;
            }
            return account;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeAccount[] GetAccountsByAccountName(string userPrincipalName)
        {
            // All accounts with the name are fetched and only those in accessible organizations
            // are kept. ToArray runs the filter immediately and returns an empty array when none
            // qualify.
            Func<int, bool> canAccess = _securityContext.CreateOrgAccessFilter();
            return _exchangeServerController.GetAccountsByAccountName(userPrincipalName)
                .Where(a => canAccess(a.ItemId))
                .ToArray();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public SimpleExchangeAccount GetSharedFoldersUserByAccountName(string accountName)
        {
            SimpleExchangeAccount account;
            try
            {
                // The second argument is fixed to false for this route.
                account = _exchangeServerController.GetSharedFoldersUserByAccountName(accountName, false);
            }
            catch (Exception) when (!_securityContext.IsAdministrator)
            {
                return null;
            }
            // The organization check runs for every caller, administrators included. A null
            // account also ends here as null.
            if (account == null || !_securityContext.HasAccessToOrganization(account.ItemID))
            {
                return null;
            }
            return account;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeAccount SearchAccount(ExchangeAccountType accountType, string primaryEmailAddress)
        {
            ExchangeAccount account;
            try
            {
                // Any exception raised while searching is handled by the filtered catch that
                // follows.
                account = _exchangeServerController.SearchAccount(accountType, primaryEmailAddress);
            }
            catch (Exception) when (!_securityContext.IsAdministrator)
            {
                return null;
            }
            // Administrators bypass the organization check explicitly. Non-administrators get null
            // when the found account lies outside their organizations. A null account falls
            // through and is returned as null.
            if (account != null && !_securityContext.IsAdministrator && !_securityContext.HasAccessToOrganization(account.ItemId))
            {
                return null;
            }
            return account;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        public bool CheckAccountCredentials([OrgItemId] int itemId, string email, string password)
        {
            // The password is passed to the controller for the check and is not stored or logged
            // in this action. Only the boolean outcome is returned.
            return _exchangeServerController.CheckAccountCredentials(itemId, email, password);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void GenerateDistributionListReport([OrgItemId] int itemId, string accountTypes,
                                                   [PackageId(false)] int packageID, string directory, string file)
        {
            // Returns nothing, so the caller learns of a failure only through an exception.
            // directory and file are forwarded without any path checks here.
            _exchangeServerController.GenerateDistributionListReport(itemId, accountTypes, packageID, directory, file);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public int GetAccountsCount([OrgItemId] int itemId, ExchangeAccountType? accountType = null)
        {
            // accountType defaults to null, which the controller receives as is when the caller
            // omits it.
            return _exchangeServerController.GetAccountsCount(itemId, accountType);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Modify)]
        public int CreateMailbox([OrgItemId] int itemId, int accountId, ExchangeAccountType accountType,
                                 string accountName, string displayName, string name, string domain,
                                 string password, string alternateEmailAddress, bool sendSetupInstructions,
                                 string setupInstructionMailAddress, int mailboxPlanId, int archivedPlanId,
                                 string subscriberNumber, bool EnableArchiving, bool isO365Account,
                                 bool sendWelcomeNewUserLetter, string emailWelcomeNewUserLetter, string twoFactorProvider,
                                 int? deviceProfileOverride)
        {
            // The controller's parameter order differs from this action's. alternateEmailAddress
            // moves after deviceProfileOverride, and the welcome-letter values go by name.
            // Neighbouring strings and bools must be matched by name, not by position, when either
            // signature changes.
            return _exchangeServerController.CreateMailbox(itemId, accountId, accountType, accountName, displayName,
                                                           name, domain, password, sendSetupInstructions,
                                                           setupInstructionMailAddress, mailboxPlanId, archivedPlanId,
                                                           subscriberNumber, EnableArchiving, isO365Account,
                                                           twoFactorProvider,
                                                           deviceProfileOverride, alternateEmailAddress,
                                                           sendWelcomeNewUserLetter: sendWelcomeNewUserLetter,
                                                           emailWelcomeNewUserLetter: emailWelcomeNewUserLetter);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Modify)]
        public int CreateMailboxTask(CreateUserTaskExecuteDataModel arg)
        {
            // The whole task model is forwarded as one object, and the integer the controller
            // returns is passed back to the caller.
            return _exchangeServerController.CreateMailboxTask(arg);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Delete)]
        public int DeleteMailbox([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.DeleteMailbox(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int DisableMailbox([OrgItemId] int itemId, int accountId, List<ExchangeMailForwarding> forwardings,
                                  bool export)
        {
            // The forwarding list and the export flag travel together to the controller. A null
            // list is not replaced with an empty one here.
            return _exchangeServerController.DisableMailbox(itemId, accountId, forwardings, export);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeMailbox GetMailboxAdvancedSettings([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetMailboxAdvancedSettings(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeMailbox[] GetMailboxAdvancedSettingsByIds([OrgItemId] int itemId, int[] accountIds)
        {
            // The ids array is forwarded as is. The result array comes back in whatever order the
            // controller builds it.
            return _exchangeServerController.GetMailboxAdvancedSettingsByIds(itemId, accountIds);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeMailbox GetMailboxGeneralSettings([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetMailboxGeneralSettings(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void SetCalendarSettings([OrgItemId] int itemId, string id,
                                        ExchangeMailboxCalendarSettings calendarSettings)
        {
            // Calendar settings are addressed by a string id rather than the integer account id
            // used by most mailbox actions.
            _exchangeServerController.SetCalendarSettings(itemId, id, calendarSettings);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int SetMailboxGeneralSettings([OrgItemId] int itemId, int accountId, bool hideAddressBook, bool disabled)
        {
            // Both flags are set in one call, so a caller must send the current value of the flag
            // it does not mean to change.
            return _exchangeServerController.SetMailboxGeneralSettings(itemId, accountId, hideAddressBook, disabled);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        [AiExposed]
        public ExchangeMailboxCalendarSettings GetExchangeMailboxCalendarSettings([OrgItemId] int itemId, string accountName)
        {
            // The mailbox is identified by account name here rather than by account id.
            return _exchangeServerController.GetExchangeMailboxCalendarSettings(itemId, accountName);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        public ExchangeEmailAddress[] GetMailboxEmailAddresses([OrgItemId] int itemId, int accountId)
        {
            // Two permission attributes are declared. The addresses come back as an array straight
            // from the controller.
            return _exchangeServerController.GetMailboxEmailAddresses(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int AddMailboxEmailAddress([OrgItemId] int itemId, int accountId, string emailAddress)
        {
            // Two fixed true flags follow the address, so callers of this route cannot turn those
            // options off.
            return _exchangeServerController.AddMailboxEmailAddress(itemId, accountId, emailAddress, true, true);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int SetMailboxPrimaryEmailAddress([OrgItemId] int itemId, int accountId, string emailAddress)
        {
            return _exchangeServerController.SetMailboxPrimaryEmailAddress(itemId, accountId, emailAddress);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int DeleteMailboxEmailAddresses([OrgItemId] int itemId, int accountId, string[] emailAddresses)
        {
            // The addresses to remove arrive as a string array and are forwarded unchanged,
            // including null or duplicate entries.
            return _exchangeServerController.DeleteMailboxEmailAddresses(itemId, accountId, emailAddresses);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeMailbox GetMailboxMailFlowSettings([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetMailboxMailFlowSettings(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int SetMailboxMailFlowSettings([OrgItemId] int itemId, int accountId, bool enableForwarding,
                                              string forwardingAccountName, bool forwardToBoth,
                                              string[] sendOnBehalfAccounts, string[] acceptAccounts,
                                              string[] rejectAccounts, bool requireSenderAuthentication)
        {
            // The three account-name arrays keep their order: send-on-behalf, then accept, then
            // reject. requireSenderAuthentication is forwarded last.
            return _exchangeServerController.SetMailboxMailFlowSettings(itemId, accountId, enableForwarding,
                                                                        forwardingAccountName, forwardToBoth,
                                                                        sendOnBehalfAccounts, acceptAccounts,
                                                                        rejectAccounts, requireSenderAuthentication);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int SetExchangeMailboxPlan([OrgItemId] int itemId, int accountId, int mailboxPlanId, int archivePlanId,
                                          bool EnableArchiving)
        {
            // Both plan ids and the archiving flag are forwarded together. This action does not
            // run the plan ownership helpers used by the plan-editing actions further down.
            return _exchangeServerController.SetExchangeMailboxPlan(itemId, accountId, mailboxPlanId, archivePlanId,
                                                                    EnableArchiving);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        public string GetMailboxSetupInstructions([OrgItemId] int itemId, int accountId, bool pmm, bool emailMode,
                                                  bool signup, string passwordResetUrl)
        {
            // Returns the instructions as a string built by the controller. All four flags and the
            // reset URL are forwarded as received.
            return _exchangeServerController.GetMailboxSetupInstructions(itemId, accountId, pmm, emailMode, signup,
                                                                         passwordResetUrl);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        public int SendMailboxSetupInstructions([OrgItemId] int itemId, int accountId, bool signup, string to,
                                                string cc)
        {
            // Sends to the given to and cc strings exactly as passed. The integer result comes
            // back unchanged.
            return _exchangeServerController.SendMailboxSetupInstructions(itemId, accountId, signup, to, cc);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int SetMailboxManagerSettings([OrgItemId] int itemId, int accountId, bool pmmAllowed,
                                             MailboxManagerActions maction)
        {
            // The manager actions value and the allowed flag are applied in a single call.
            return _exchangeServerController.SetMailboxManagerSettings(itemId, accountId, pmmAllowed, maction);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeMailbox GetMailboxPermissions([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetMailboxPermissions(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int SetMailboxPermissions([OrgItemId] int itemId, int accountId, string[] sendAsaccounts,
                                         string[] fullAccessAcounts, string[] onBehalfOfAccounts,
                                         ExchangeAccount[] calendarAccounts, ExchangeAccount[] contactAccounts)
        {
            // The first three lists are account-name strings and the last two are full account
            // objects. They go to the controller in this order and must stay aligned with its
            // signature.
            return _exchangeServerController.SetMailboxPermissions(itemId, accountId, sendAsaccounts,
                                                                 fullAccessAcounts, onBehalfOfAccounts,
                                                                 calendarAccounts, contactAccounts);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        public int ExportMailBox([OrgItemId] int itemId, int accountId, string path)
        {
            // A fixed false is appended after the path, so this route always uses the same export
            // mode.
            return _exchangeServerController.ExportMailBox(itemId, accountId, path, false);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Delete)]
        public int SetDeletedMailbox([OrgItemId] int itemId, int accountId)
        {
            // Declared with Delete access, and the body forwards the two ids as is.
            return _exchangeServerController.SetDeletedMailbox(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeOOO GetMailboxOutOfOffice([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetMailboxOutOfOffice(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int SetMailboxOutOfOffice([OrgItemId] int itemId, int accountId, ExchangeOOO outOfOffice)
        {
            return _exchangeServerController.SetMailboxOutOfOffice(itemId, accountId, outOfOffice);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int SetMailboxType([OrgItemId] int itemId, int accountId, int accountTypeId)
        {
            // The new type is passed as a raw integer id rather than the ExchangeAccountType enum
            // used elsewhere.
            return _exchangeServerController.SetMailboxType(itemId, accountId, accountTypeId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_journaling, RoleAccessType.Write)]
        public int CreateJournalingContact([OrgItemId] int itemId, string displayName)
        {
            // Journaling contacts need their own journaling permission rather than the contacts
            // permission used further down.
            return _exchangeServerController.CreateJournalingContact(itemId, displayName);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_journaling, RoleAccessType.Delete)]
        public int DeleteJournalingContact([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.DeleteJournalingContact(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_journaling, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeSendConnector GetSendConnector([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetSendConnector(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_journaling, RoleAccessType.Write)]
        public int SetSendConnector([OrgItemId] int itemId, int accountId, string[] smartHosts, long maxMessageSize)
        {
            // The smart host list and the maximum message size, given as a long, are forwarded
            // unchanged.
            return _exchangeServerController.SetSendConnector(itemId, accountId, smartHosts, maxMessageSize);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_journaling, RoleAccessType.Write)]
        public int SetExchangeAccountJournalingRuleId([OrgItemId] int itemId, int accountId, int newExchangeJournalingRuleId, JournalingRuleScope scope)
        {
            // The scope enum and the new rule id are passed together for the given account.
            return _exchangeServerController.SetExchangeAccountJournalingRuleId(itemId, accountId, newExchangeJournalingRuleId, scope);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_journaling, RoleAccessType.Read)]
        [AiExposed]
        public int GetExchangeAccountJournalingRuleId([OrgItemId] int itemId, int accountId)
        {
            // Returns the stored rule id as an integer. The related action below returns the full
            // rule object.
            return _exchangeServerController.GetExchangeAccountJournalingRuleId(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_journaling, RoleAccessType.Read)]
        [AiExposed]
        public JournalingEmailRule GetExchangeAccountJournalingRule([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetExchangeAccountJournalingRule(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.signatures_view, RoleAccessType.Read)]
        [AiExposed]
        public EmailSignatureSettings GetExchangeAccountEmailSignatureSettings(int accountId, [OrgItemId] int itemId)
        {
            // The belongs-to-organization guard runs only when accountId is positive. A zero or
            // negative id reaches the controller without it, so that value takes a different path
            // from a real account id.
            if (accountId > 0)
            {
                _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            }
            // The account id comes before the item id here, which is the opposite of most actions
            // in this class.
            return _exchangeServerController.GetExchangeAccountEmailSignatureSettings(accountId, itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.signatures_view, RoleAccessType.Read)]
        public ExchangeAccountSignatureIds GetExchangeAccountSignatureIds(int accountId, [OrgItemId] int itemId)
        {
            // Unlike the settings read above, this guard runs for every accountId, zero included.
            _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            return _exchangeServerController.GetExchangeAccountSignatureIds(accountId, itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.signatures_view, RoleAccessType.Write)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_signatures, RoleAccessType.Write)]
        public void SetExchangeAccountEmailSignature(int accountId, int emailSignatureId, [OrgItemId] int itemId)
        {
            // The account is checked first and then the signature, so a foreign account is
            // rejected before the signature is looked at. A failing guard stops the action before
            // anything is changed.
            _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            _securityContext.CheckEmailSignatureBelongsToOrganization(emailSignatureId, itemId);
            // The trailing true is fixed for this route.
            _exchangeServerController.SetExchangeAccountEmailSignature(accountId, emailSignatureId, itemId, true);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.signatures_view, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        [AiExposed]
        public string GetExchangeAccountEmailSignatureHtml(int accountId, [OrgItemId] int itemId, int signatureId)
        {
            // Both guards run before the text is fetched, so a signature from another organization
            // is refused even when the account is valid.
            _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            _securityContext.CheckEmailSignatureBelongsToOrganization(signatureId, itemId);
            // The controller returns a pair, and this action takes its first element. The
            // null-conditional makes a null pair give null instead of throwing.
            return _exchangeServerController.GetExchangeAccountEmailSignatureText(accountId, itemId, signatureId)?.Item1;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.signatures_view, RoleAccessType.Read)]
        [AiExposed]
        public string GetExchangeAccountEmailSignatureText(int accountId, [OrgItemId] int itemId, int signatureId)
        {
            // The same guards as the HTML variant protect this read.
            _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            _securityContext.CheckEmailSignatureBelongsToOrganization(signatureId, itemId);
            // Takes the second element of the same pair that the HTML action uses, so both reads
            // depend on the controller keeping that element order.
            return _exchangeServerController.GetExchangeAccountEmailSignatureText(accountId, itemId, signatureId)?.Item2;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.signatures_view, RoleAccessType.Write)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_general, RoleAccessType.Write)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_signatures, RoleAccessType.Write)]
        public void SetExchangeAccountReplySignature(int accountId, int? replySignatureId, [OrgItemId] int itemId)
        {
            _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            // replySignatureId is nullable, and the null value is handed to the signature guard
            // too. How null is treated is decided by that guard.
            _securityContext.CheckEmailSignatureBelongsToOrganization(replySignatureId, itemId);
            _exchangeServerController.SetExchangeAccountReplySignature(accountId, replySignatureId, itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.signatures_view, RoleAccessType.Write)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_general, RoleAccessType.Write)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_signatures, RoleAccessType.Write)]
        public async Task SetExchangeAccountDefaultSignature(int accountId, int? signatureId, [OrgItemId] int itemId)
        {
            // The guards run synchronously before the awaited update, so an ownership failure
            // throws before any asynchronous work starts.
            _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            _securityContext.CheckEmailSignatureBelongsToOrganization(signatureId, itemId);
            // Awaiting here means the request completes only after the controller's task finishes,
            // and faults from that task surface as the request's error.
            await _exchangeServerController.SetExchangeAccountDefaultSignature(accountId, signatureId, itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_contacts_view, RoleAccessType.Modify)]
        public int CreateContact([OrgItemId] int itemId, string displayName, string email)
        {
            // A new contact needs only the display name and address at creation. The returned
            // integer comes from the controller.
            return _exchangeServerController.CreateContact(itemId, displayName, email);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_contacts_view, RoleAccessType.Delete)]
        public int DeleteContact([OrgItemId] int itemId, int accountId)
        {
            // The contact is identified by organization item id and account id, under the contacts
            // Delete permission.
            return _exchangeServerController.DeleteContact(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_contacts_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeContact GetContactGeneralSettings([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetContactGeneralSettings(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_contacts_view, RoleAccessType.Write)]
        public int SetContactGeneralSettings([OrgItemId] int itemId, int accountId, string displayName,
                                             string emailAddress, bool hideAddressBook, string firstName,
                                             string initials, string lastName, string address, string city,
                                             string state,
                                             string zip, string country, string jobTitle, string company,
                                             string department, string office, string managerAccountName,
                                             string businessPhone, string fax, string homePhone,
                                             string mobilePhone, string pager, string webPage, string notes,
                                             int useMapiRichTextFormat)
        {
            // Twenty-six arguments are forwarded positionally, mostly strings. Inserting or moving
            // one on either side without the other would shift every later value into the wrong
            // field. useMapiRichTextFormat stays an int here.
            return _exchangeServerController.SetContactGeneralSettings(itemId, accountId, displayName, emailAddress,
                                                                       hideAddressBook, firstName, initials, lastName,
                                                                       address, city, state, zip, country,
                                                                       jobTitle, company, department, office,
                                                                       managerAccountName, businessPhone, fax,
                                                                       homePhone, mobilePhone, pager,
                                                                       webPage, notes, useMapiRichTextFormat);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_contacts_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeContact GetContactMailFlowSettings([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetContactMailFlowSettings(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_contacts_view, RoleAccessType.Write)]
        public int SetContactMailFlowSettings([OrgItemId] int itemId, int accountId, string[] acceptAccounts,
                                              string[] rejectAccounts, bool requireSenderAuthentication)
        {
            // Accept and reject lists plus the authentication flag go through unchanged.
            return _exchangeServerController.SetContactMailFlowSettings(itemId, accountId, acceptAccounts,
                                                                        rejectAccounts, requireSenderAuthentication);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Modify)]
        public int CreateDistributionList([OrgItemId] int itemId, string displayName, string name, string domain,
                                          int[] managerId)
        {
            // The managers are given as an integer id array. The list's name and domain are
            // forwarded separately from the display name.
            return _exchangeServerController.CreateDistributionList(itemId, displayName, name, domain, managerId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Delete)]
        public int DeleteDistributionList([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.DeleteDistributionList(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeDistributionList GetDistributionListGeneralSettings([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetDistributionListGeneralSettings(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Write)]
        public int SetDistributionListGeneralSettings([OrgItemId] int itemId, int accountId, string displayName,
                                                      bool hideAddressBook, string[] managerAccount,
                                                      string[] memberAccounts,
                                                      string notes, int organizationLocationId)
        {
            // Managers and members are account-name arrays here, unlike the integer ids used at
            // creation. organizationLocationId is forwarded last.
            return _exchangeServerController.SetDistributionListGeneralSettings(itemId, accountId, displayName,
                                                                                hideAddressBook, managerAccount,
                                                                                memberAccounts, notes,
                                                                                organizationLocationId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeDistributionList GetDistributionListMailFlowSettings([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetDistributionListMailFlowSettings(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Write)]
        public int SetDistributionListMailFlowSettings([OrgItemId] int itemId, int accountId, string[] acceptAccounts,
                                                       string[] rejectAccounts, bool requireSenderAuthentication)
        {
            // Mirrors the contact mail-flow setter, but under the distribution-list permission.
            return _exchangeServerController.SetDistributionListMailFlowSettings(itemId, accountId, acceptAccounts,
                                                                                 rejectAccounts,
                                                                                 requireSenderAuthentication);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeEmailAddress[] GetDistributionListEmailAddresses([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetDistributionListEmailAddresses(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Write)]
        public int AddDistributionListEmailAddress([OrgItemId] int itemId, int accountId, string emailAddress)
        {
            // A single address is added to the list identified by account id.
            return _exchangeServerController.AddDistributionListEmailAddress(itemId, accountId, emailAddress);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Write)]
        public int SetDistributionListPrimaryEmailAddress([OrgItemId] int itemId, int accountId, string emailAddress)
        {
            return _exchangeServerController.SetDistributionListPrimaryEmailAddress(itemId, accountId, emailAddress);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Write)]
        public int DeleteDistributionListEmailAddresses([OrgItemId] int itemId, int accountId, string[] emailAddresses)
        {
            // The removed addresses arrive as an array and are forwarded without de-duplication.
            return _exchangeServerController.DeleteDistributionListEmailAddresses(itemId, accountId, emailAddresses);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Write)]
        public ResultObject SetDistributionListPermissions([OrgItemId] int itemId, int accountId,
                                                           string[] sendAsAccounts,
                                                           string[] sendOnBehalfAccounts)
        {
            // Returns the controller's ResultObject, so failures can come back as a result rather
            // than an exception.
            return _exchangeServerController.SetDistributionListPermissions(itemId, accountId, sendAsAccounts,
                                                                            sendOnBehalfAccounts);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Read)]
        [AiExposed]
        public Providers.Base.ResultObjects.ExchangeDistributionListResult GetDistributionListPermissions([OrgItemId] int itemId,
                                                                                 int accountId)
        {
            // The fully qualified result type avoids clashing with another type of the same short
            // name among the imported namespaces.
            return _exchangeServerController.GetDistributionListPermissions(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeAccount[] GetDistributionListsByMember([OrgItemId] int itemId, int accountId)
        {
            // Lists every distribution list that the given account belongs to within the
            // organization.
            return _exchangeServerController.GetDistributionListsByMember(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Write)]
        public int AddDistributionListMember([OrgItemId] int itemId, string distributionListName, int memberId)
        {
            // The list is named by string while the member is given by integer id. Add and delete
            // below use the same pair.
            return _exchangeServerController.AddDistributionListMember(itemId, distributionListName, memberId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_distributionlists_view, RoleAccessType.Write)]
        public int DeleteDistributionListMember([OrgItemId] int itemId, string distributionListName, int memberId)
        {
            return _exchangeServerController.DeleteDistributionListMember(itemId, distributionListName, memberId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mobile_devices_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns all ActiveSync mobile devices registered for the specified Exchange account. Use this to enumerate devices before issuing wipe or remove commands.")]
        public ExchangeMobileDevice[] GetMobileDevices([OrgItemId] int itemId, int accountId)
        {
            // Device actions use the mobile-devices-view permission, while the ActiveSync policy
            // actions above use the mobile-devices permission.
            return _exchangeServerController.GetMobileDevices(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mobile_devices_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns details for a single ActiveSync mobile device by its device ID. Use this to retrieve device properties (model, OS, last sync time) before taking action on it.")]
        public ExchangeMobileDevice
            GetMobileDevice([OrgItemId] int itemId, string deviceId)
        {
            return _exchangeServerController.GetMobileDevice(itemId, deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mobile_devices_view, RoleAccessType.Write)]
        public void WipeDataFromDevice([OrgItemId] int itemId, string deviceId)
        {
            // A wipe is requested with Write access only. The call returns nothing, so the caller
            // learns of a failure only through an exception.
            _exchangeServerController.WipeDataFromDevice(itemId, deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mobile_devices_view, RoleAccessType.Write)]
        public void CancelRemoteWipeRequest([OrgItemId] int itemId, string deviceId)
        {
            // Cancels a pending wipe for the same device id that the wipe call takes.
            _exchangeServerController.CancelRemoteWipeRequest(itemId, deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mobile_devices_view, RoleAccessType.Write)]
        public void RemoveDevice([OrgItemId] int itemId, string deviceId)
        {
            // Removes the device record by its string id within the organization.
            _exchangeServerController.RemoveDevice(itemId, deviceId);
        }

        // exchange mailbox plans

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_plans, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public List<ExchangeMailboxPlan> GetExchangeMailboxPlans([OrgItemId] int itemId, bool archiving)
        {
            // The archiving flag chooses which set of plans is returned. The helper
            // IsMailboxPlanVisible below reads both sets when it decides visibility.
            return _exchangeServerController.GetExchangeMailboxPlans(itemId, archiving);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_plans, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeMailboxPlan
            GetExchangeMailboxPlan([OrgItemId] int itemId, int mailboxPlanId)
        {
            // Fetches first and then decides visibility, so the plan's own ItemId is known when
            // checking.
            ExchangeMailboxPlan plan = _exchangeServerController.GetExchangeMailboxPlan(itemId, mailboxPlanId);
            // An invisible plan comes back as null rather than as an exception, so a missing plan
            // and a forbidden plan look the same to the caller.
            if (!IsMailboxPlanVisible(itemId, plan))
            {
                return null;
            }
            return plan;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_plans, RoleAccessType.Modify)]
        public int AddExchangeMailboxPlan([OrgItemId] int itemId, ExchangeMailboxPlan exchangeMailboxPlan)
        {
            // No ownership check runs for a new plan, which does not exist yet. The plan object is
            // forwarded with the organization item id as received.
            return _exchangeServerController.AddExchangeMailboxPlan(itemId, exchangeMailboxPlan);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_plans, RoleAccessType.Write)]
        public int UpdateExchangeMailboxPlan([OrgItemId] int itemId, ExchangeMailboxPlan exchangeMailboxPlan)
        {
            // Ownership is checked against the plan id taken from the request body before anything
            // in the body is changed.
            DemandOwnMailboxPlan(itemId, exchangeMailboxPlan.MailboxPlanId);
            if (!_securityContext.IsAdministrator)
            {
                // Non-administrators always have the plan pinned to the organization they were
                // authorized for. A body claiming ItemId 12 under itemId 7 is saved as 7.
                // Administrators keep the ItemId they sent.
                exchangeMailboxPlan.ItemId = itemId;
            }
            return _exchangeServerController.UpdateExchangeMailboxPlan(itemId, exchangeMailboxPlan);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_plans, RoleAccessType.Delete)]
        public int DeleteExchangeMailboxPlan([OrgItemId] int itemId, int mailboxPlanId)
        {
            // Deletion requires ownership through the same helper as update. A plan that is only
            // visible, such as one with a different ItemId that is listed for the organization, is
            // refused for non-administrators.
            DemandOwnMailboxPlan(itemId, mailboxPlanId);
            return _exchangeServerController.DeleteExchangeMailboxPlan(itemId, mailboxPlanId);
        }

        /// <summary>
        /// Retention policies are stored as mailbox plans, so these three actions reuse the plan
        /// methods and ownership checks and differ only in their permission.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_retention_policy, RoleAccessType.Write)]
        public int AddExchangeRetentionPolicy([OrgItemId] int itemId, ExchangeMailboxPlan exchangeMailboxPlan)
        {
            return _exchangeServerController.AddExchangeMailboxPlan(itemId, exchangeMailboxPlan);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_retention_policy, RoleAccessType.Write)]
        public int UpdateExchangeRetentionPolicy([OrgItemId] int itemId, ExchangeMailboxPlan exchangeMailboxPlan)
        {
            // Same ownership check and ItemId pinning as UpdateExchangeMailboxPlan. The two must
            // be kept in step when either one changes.
            DemandOwnMailboxPlan(itemId, exchangeMailboxPlan.MailboxPlanId);
            if (!_securityContext.IsAdministrator)
            {
                exchangeMailboxPlan.ItemId = itemId;
            }
            return _exchangeServerController.UpdateExchangeMailboxPlan(itemId, exchangeMailboxPlan);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_retention_policy, RoleAccessType.Delete)]
        public int DeleteExchangeRetentionPolicy([OrgItemId] int itemId, int mailboxPlanId)
        {
            // Deleting a retention policy goes through the plan deletion path and its ownership
            // rule.
            DemandOwnMailboxPlan(itemId, mailboxPlanId);
            return _exchangeServerController.DeleteExchangeMailboxPlan(itemId, mailboxPlanId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write, AccountTypes = PeerPermContext.EnterpriseUser)]
        public void SetOrganizationDefaultExchangeMailboxPlan([OrgItemId] int itemId, int mailboxPlanId)
        {
            // Only visibility is required here, not ownership. A plan listed for the organization
            // can therefore become its default even when its ItemId is another value, such as 0.
            if (!IsMailboxPlanVisible(itemId, _exchangeServerController.GetExchangeMailboxPlan(itemId, mailboxPlanId)))
            {
                throw new UnauthorizedAccessException(RetentionAccessDeniedMessage);
            }
            _exchangeServerController.SetOrganizationDefaultExchangeMailboxPlan(itemId, mailboxPlanId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write, AccountTypes = PeerPermContext.EnterpriseUser)]
        public void RestampMailboxes(int sourceMailboxPlanId, int destinationMailboxPlanId)
        {
            // Administrators restamp without any check. Non-administrators may only move mailboxes
            // to a plan that is not tied to any organization.
            if (!_securityContext.IsAdministrator)
            {
                // The destination is fetched with item id 0, because the rule below accepts only
                // plans whose ItemId is 0.
                ExchangeMailboxPlan dest = _exchangeServerController.GetExchangeMailboxPlan(0, destinationMailboxPlanId);
                // Rejects a missing plan, a plan with id 0, or any plan that belongs to an
                // organization. A destination whose ItemId is 7 is therefore refused for a
                // non-administrator.
                if (dest == null || dest.MailboxPlanId == 0 || dest.ItemId != 0)
                {
                    throw new UnauthorizedAccessException(RetentionAccessDeniedMessage);
                }
            }
            _exchangeServerController.RestampMailboxes(sourceMailboxPlanId, destinationMailboxPlanId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public List<ExchangeMailboxRule> GetExchangeMailboxRules([PeerRolesSecurity.ParameterAttributes.OrgItemId(AllowZero = true)] int? itemId)
        {
            // itemId is nullable, and its attribute allows zero, so organization-less requests
            // reach the controller unchanged.
            return _exchangeServerController.GetExchangeMailboxRules(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public int GetExchangeMailboxGlobalRulesCount()
        {
            // Takes no organization argument and returns the global count as the controller
            // computes it.
            return _exchangeServerController.GetExchangeMailboxGlobalRulesCount();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public int GetExchangeMailboxOrgRulesCount([PeerRolesSecurity.ParameterAttributes.OrgItemId(AllowZero = true)] int? itemId)
        {
            // A non-administrator who omits itemId gets 0 without the controller being called.
            // Administrators may pass null and receive whatever count the controller returns for
            // it.
            if (!itemId.HasValue && !_securityContext.IsAdministrator)
            {
                return 0;
            }
            return _exchangeServerController.GetExchangeMailboxOrgRulesCount(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public List<ExchangeMailboxRuleInstance> GetExchangeMailboxAssociatedRules([ExchangeAccountId] int accountId)
        {
            // The account id carries its own parameter attribute, and the body is a plain
            // pass-through.
            return _exchangeServerController.GetExchangeMailboxAssociatedRules(accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int AssociateExchangeMailboxRules(int accountId, int[] ruleIds)
        {
            // Rule ids are integers when associating, and the fixed true is always supplied by
            // this route.
            return _exchangeServerController.AssociateExchangeMailboxRules(accountId, ruleIds, true);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int DissociateExchangeMailboxRules(int accountId, string[] ruleIdenities)
        {
            // Dissociation takes string identities instead of the integer ids used by
            // AssociateExchangeMailboxRules. The two lists are not interchangeable.
            return _exchangeServerController.DissociateExchangeMailboxRules(accountId, ruleIdenities);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeMailboxRule GetExchangeMailboxRule([PeerRolesSecurity.ParameterAttributes.OrgItemId(AllowZero = true)] int? itemId, int mailboxRuleId)
        {
            // The rule is fetched before any access decision so that its own ItemId can be
            // inspected.
            ExchangeMailboxRule rule = _exchangeServerController.GetExchangeMailboxRule(itemId, mailboxRuleId);
            // A rule without an ItemId is returned to anyone who reaches this action. A rule with
            // one is hidden, as null, unless its organization is accessible. For example, a rule
            // for organization 4 gives null to a caller without access to 4.
            if (rule != null && rule.ItemId.HasValue && !_securityContext.HasAccessToOrganization(rule.ItemId.Value))
            {
                return null;
            }
            return rule;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        [AiExposed]
        public ExchangeMailboxRule GetExchangeMailboxRuleInstance([ExchangeAccountId] int accountId,
                                                                  string identity)
        {
            // The instance is identified by account id and a string identity. This read is
            // declared with Write access.
            return _exchangeServerController.GetExchangeMailboxRuleInstance(accountId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Modify)]
        public int CreateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId)
        {
            // The rule template and the target account are forwarded, and the new instance's
            // integer result comes back.
            return _exchangeServerController.CreateExchangeMailboxRuleInstance(mailboxRule, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int UpdateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId, string identity)
        {
            // The identity selects which existing instance on the account is replaced by the given
            // rule data.
            return _exchangeServerController.UpdateExchangeMailboxRuleInstance(mailboxRule, accountId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_rules, RoleAccessType.Modify)]
        public int AddExchangeMailboxRule(ExchangeMailboxRule mailboxRule)
        {
            // Rule definitions use the mailbox-rules permission, while per-account instances use
            // the mailbox-view permission.
            return _exchangeServerController.AddExchangeMailboxRule(mailboxRule);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_rules, RoleAccessType.Write)]
        public int UpdateExchangeMailboxRule(ExchangeMailboxRule mailboxRule)
        {
            return _exchangeServerController.UpdateExchangeMailboxRule(mailboxRule);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_rules, RoleAccessType.Delete)]
        public int DeleteExchangeMailboxRule(int mailboxRuleId)
        {
            // Deletes a rule definition by id alone. No organization argument is involved.
            return _exchangeServerController.DeleteExchangeMailboxRule(mailboxRuleId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int MoveExchangeMailboxRule(int accountId, string identity, bool moveUp)
        {
            // moveUp true moves the rule one step up, and false moves it down.
            return _exchangeServerController.MoveExchangeMailboxRule(accountId, identity, moveUp);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public MailboxrRuleMessageClassification[] GetMessageClassification([OrgItemId] int itemId)
        {
            return _exchangeServerController.GetMessageClassification(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void SetIsMailboxRuleAutomatic([OrgItemId] int itemId, int mailboxRuleId, bool value)
        {
            // The automatic flag is set directly from the boolean value.
            _exchangeServerController.SetIsMailboxRuleAutomatic(itemId, mailboxRuleId, value);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void MailboxRuleApplyToAll(int ruleId, [PeerRolesSecurity.ParameterAttributes.OrgItemId(AllowZero = true)] int? itemId)
        {
            // Applies the rule across every mailbox in scope. A null itemId is forwarded as is.
            _exchangeServerController.MailboxRuleApplyToAll(ruleId, itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void MailboxRuleRemoveFromAll(int ruleId, [PeerRolesSecurity.ParameterAttributes.OrgItemId(AllowZero = true)] int? itemId)
        {
            // The counterpart of the apply-to-all action, taking the same arguments.
            _exchangeServerController.MailboxRuleRemoveFromAll(ruleId, itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public bool EnableMailboxRule(int accountId, string identity)
        {
            // Returns the controller's boolean, so a false result is not turned into an exception.
            return _exchangeServerController.EnableMailboxRule(accountId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public bool DisableMailboxRule(int accountId, string identity)
        {
            return _exchangeServerController.DisableMailboxRule(accountId, identity);
        }

        // helper to check retention tag visibility
        private bool IsRetentionTagVisible(int itemId,
                                           ExchangeRetentionPolicyTag tag)
        {
            // Without a positive itemId there is no organization to compare against, so only an
            // administrator can see the tag, and only when it exists with a non-zero TagID.
            if (itemId <= 0)
            {
                return _securityContext.IsAdministrator && tag != null && tag.TagID != 0;
            }
            // With a real organization the tag must exist and have a non-zero TagID. It is then
            // visible to an administrator, when owned by the organization, or when it appears in
            // the organization's tag list. The list is queried only when the earlier tests fail.
            // For example, tag 3 owned by 0 is visible under itemId 5 only if 5's list contains 3.
            return tag != null && tag.TagID != 0 && (_securityContext.IsAdministrator || (tag.ItemID == itemId) ||
                   _exchangeServerController.GetExchangeRetentionPolicyTags(itemId)
                       .Any(t => t.TagID == tag.TagID));
        }

        private ExchangeRetentionPolicyTag DemandOwnRetentionTag(int itemId, int tagId)
        {
            // The tag is read once and returned, so callers can reuse it without fetching it a
            // second time.
            ExchangeRetentionPolicyTag tag = _exchangeServerController.GetExchangeRetentionPolicyTag(itemId, tagId);
            // Ownership is stricter than visibility. A tag that is listed for the organization but
            // owned by another ItemId passes IsRetentionTagVisible yet fails here for
            // non-administrators.
            if (tag == null || tag.TagID == 0 || ((tag.ItemID != itemId) && !_securityContext.IsAdministrator))
            {
                throw new UnauthorizedAccessException(RetentionAccessDeniedMessage);
            }
            // Returning the tag lets UpdateExchangeRetentionPolicyTag copy the stored owner into
            // the incoming object.
            return tag;
        }

        // helper to check mailbox plan visibility
        private bool IsMailboxPlanVisible(int itemId, ExchangeMailboxPlan plan)
        {
            // Visible means the plan exists with a non-zero id and the caller is an administrator,
            // the plan's ItemId equals itemId, or the plan appears in either the non-archiving or
            // the archiving list for itemId. Short-circuiting skips both list queries for
            // administrators and owners.
            return plan != null && plan.MailboxPlanId != 0 && (_securityContext.IsAdministrator ||
                   (plan.ItemId == itemId) ||
                   _exchangeServerController.GetExchangeMailboxPlans(itemId, false)
                       .Any(p => p.MailboxPlanId == plan.MailboxPlanId) ||
                   _exchangeServerController.GetExchangeMailboxPlans(itemId, true)
                       .Any(p => p.MailboxPlanId == plan.MailboxPlanId));
        }

        private void DemandOwnMailboxPlan(int itemId, int mailboxPlanId)
        {
            // Unlike the visibility helper, nothing is returned; the only outcomes are continuing
            // or throwing.
            ExchangeMailboxPlan plan = _exchangeServerController.GetExchangeMailboxPlan(itemId, mailboxPlanId);
            // A non-administrator passes only when the plan's ItemId equals itemId. A shared plan
            // listed for the organization but owned by 0 is refused, which keeps its edits away
            // from other organizations.
            if (plan == null || plan.MailboxPlanId == 0 || ((plan.ItemId != itemId) && !_securityContext.IsAdministrator))
            {
                throw new UnauthorizedAccessException(RetentionAccessDeniedMessage);
            }
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_retention_policy_tags, RoleAccessType.Read)]
        [AiExposed]
        public List<ExchangeRetentionPolicyTag> GetExchangeRetentionPolicyTags([OrgItemId] int itemId)
        {
            // The tag list is returned without per-tag filtering here. IsRetentionTagVisible
            // treats membership in this same list as visibility.
            return _exchangeServerController.GetExchangeRetentionPolicyTags(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_retention_policy_tags, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeRetentionPolicyTag
            GetExchangeRetentionPolicyTag([OrgItemId] int itemId, int tagId)
        {
            // The tag is fetched first and then run through the visibility helper, so missing and
            // foreign tags both become null.
            ExchangeRetentionPolicyTag tag = _exchangeServerController.GetExchangeRetentionPolicyTag(itemId, tagId);
            if (!IsRetentionTagVisible(itemId, tag))
            {
                return null;
            }
            return tag;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_retention_policy_tags, RoleAccessType.Modify)]
        public IntResult AddExchangeRetentionPolicyTag([OrgItemId] int itemId,
                                                       ExchangeRetentionPolicyTag tag)
        {
            // A new tag has no owner to check yet. The IntResult from the controller is returned
            // as is.
            return _exchangeServerController.AddExchangeRetentionPolicyTag(itemId, tag);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_retention_policy_tags, RoleAccessType.Write)]
        public ResultObject UpdateExchangeRetentionPolicyTag([OrgItemId] int itemId,
                                                             ExchangeRetentionPolicyTag tag)
        {
            // Ownership is resolved from the TagID in the body before any field of the body is
            // trusted.
            ExchangeRetentionPolicyTag owned = DemandOwnRetentionTag(itemId, tag.TagID);
            // The stored owner always overwrites the ItemID in the request, even for
            // administrators. An update therefore cannot move a tag to another organization.
            tag.ItemID = owned.ItemID;
            return _exchangeServerController.UpdateExchangeRetentionPolicyTag(itemId, tag);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_retention_policy_tags, RoleAccessType.Delete)]
        public ResultObject DeleteExchangeRetentionPolicyTag([OrgItemId] int itemId, int tagId)
        {
            // The returned tag is not needed here; the call is made only for its throwing check.
            DemandOwnRetentionTag(itemId, tagId);
            return _exchangeServerController.DeleteExchangeRetentionPolicyTag(itemId, tagId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_plans, RoleAccessType.Read)]
        [AiExposed]
        public List<ExchangeMailboxPlanRetentionPolicyTag> GetExchangeMailboxPlanRetentionPolicyTags([OrgItemId] int itemId, int policyId)
        {
            // The plan must be visible under itemId before its tags are listed. Denial throws
            // rather than returning null, unlike GetExchangeMailboxPlan.
            if (!IsMailboxPlanVisible(itemId, _exchangeServerController.GetExchangeMailboxPlan(itemId, policyId)))
            {
                throw new UnauthorizedAccessException(RetentionAccessDeniedMessage);
            }
            // The tags are then read by policyId alone, because the organization was already
            // settled by the check above.
            return _exchangeServerController.GetExchangeMailboxPlanRetentionPolicyTags(policyId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_plans, RoleAccessType.Modify)]
        public IntResult AddExchangeMailboxPlanRetentionPolicyTag([OrgItemId] int itemId, ExchangeMailboxPlanRetentionPolicyTag planTag)
        {
            // The plan must be owned, but the tag below only needs to be visible, so a shared tag
            // may be attached to an organization's own plan.
            DemandOwnMailboxPlan(itemId, planTag.MailboxPlanId);
            // An unknown tag id gives a null or zero-id tag, which the visibility helper rejects
            // with the shared denial.
            if (!IsRetentionTagVisible(itemId, _exchangeServerController.GetExchangeRetentionPolicyTag(itemId, planTag.TagID)))
            {
                throw new UnauthorizedAccessException(RetentionAccessDeniedMessage);
            }
            return _exchangeServerController.AddExchangeMailboxPlanRetentionPolicyTag(itemId, planTag);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailbox_plans, RoleAccessType.Delete)]
        public ResultObject DeleteExchangeMailboxPlanRetentionPolicyTag([OrgItemId] int itemID, int policyId, int planTagId)
        {
            // Ownership of the plan is checked first, using the differently cased itemID
            // parameter.
            DemandOwnMailboxPlan(itemID, policyId);
            // The plan-tag link must belong to this plan's current tags. Otherwise a caller owning
            // plan 10 could delete link 55 from plan 20 just by naming its id.
            if (!_exchangeServerController.GetExchangeMailboxPlanRetentionPolicyTags(policyId)
                    .Any(t => t.PlanTagID == planTagId))
            {
                throw new UnauthorizedAccessException(RetentionAccessDeniedMessage);
            }
            return _exchangeServerController.DeleteExchangeMailboxPlanRetentionPolicyTag(itemID, policyId, planTagId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Modify)]
        public int CreatePublicFolder([OrgItemId] int itemId, string parentFolder, string folderName,
                                      bool mailEnabled, string accountName, string domain)
        {
            // Parent path, folder name and mail settings are forwarded as received. accountName
            // and domain are used only as the controller decides.
            return _exchangeServerController.CreatePublicFolder(itemId, parentFolder, folderName, mailEnabled,
                                                                accountName, domain);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Delete)]
        public int DeletePublicFolders([OrgItemId] int itemId, int[] accountIds)
        {
            // Deletes several folders in one call from an id array, next to the single-folder
            // action below.
            return _exchangeServerController.DeletePublicFolders(itemId, accountIds);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Delete)]
        public int DeletePublicFolder([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.DeletePublicFolder(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Write)]
        public int EnableMailPublicFolder([OrgItemId] int itemId, int accountId, string name, string domain)
        {
            // Mail-enabling a folder takes the name and domain that its address is built from.
            return _exchangeServerController.EnableMailPublicFolder(itemId, accountId, name, domain);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Write)]
        public int DisableMailPublicFolder([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.DisableMailPublicFolder(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangePublicFolder
            GetPublicFolderGeneralSettings([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetPublicFolderGeneralSettings(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Write)]
        public int SetPublicFolderGeneralSettings([OrgItemId] int itemId, int accountId, string newName,
                                                  bool hideAddressBook, ExchangeAccount[] accounts)
        {
            // The new name, the hide flag and the permission account objects are applied in one
            // call.
            return _exchangeServerController.SetPublicFolderGeneralSettings(itemId, accountId, newName, hideAddressBook,
                                                                            accounts);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangePublicFolder
            GetPublicFolderMailFlowSettings([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetPublicFolderMailFlowSettings(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Write)]
        public int SetPublicFolderMailFlowSettings([OrgItemId] int itemId, int accountId, string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication)
        {
            // Same accept/reject/authentication pattern as the mailbox, contact and list mail-flow
            // setters.
            return _exchangeServerController.SetPublicFolderMailFlowSettings(itemId, accountId, acceptAccounts,
                                                                             rejectAccounts,
                                                                             requireSenderAuthentication);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeEmailAddress[] GetPublicFolderEmailAddresses([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.GetPublicFolderEmailAddresses(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Write)]
        public int AddPublicFolderEmailAddress([OrgItemId] int itemId, int accountId, string emailAddress)
        {
            // A single address is added to the folder identified by account id.
            return _exchangeServerController.AddPublicFolderEmailAddress(itemId, accountId, emailAddress);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Write)]
        public int SetPublicFolderPrimaryEmailAddress([OrgItemId] int itemId, int accountId, string emailAddress)
        {
            return _exchangeServerController.SetPublicFolderPrimaryEmailAddress(itemId, accountId, emailAddress);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Write)]
        public int DeletePublicFolderEmailAddresses([OrgItemId] int itemId, int accountId, string[] emailAddresses)
        {
            return _exchangeServerController.DeletePublicFolderEmailAddresses(itemId, accountId, emailAddresses);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_publicfolders_view, RoleAccessType.Write)]
        public string SetDefaultPublicFolderMailbox([OrgItemId] int itemId)
        {
            // Returns a string from the controller rather than a status code.
            return _exchangeServerController.SetDefaultPublicFolderMailbox(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Modify)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_server_disclaimers, RoleAccessType.Modify)]
        public int AddExchangeDisclaimer([OrgItemId] int itemId, ExchangeDisclaimer disclaimer)
        {
            // Each disclaimer action declares both disclaimer permissions at the same access
            // level.
            return _exchangeServerController.AddExchangeDisclaimer(itemId, disclaimer);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Write)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_server_disclaimers, RoleAccessType.Write)]
        public void UpdateExchangeDisclaimer([OrgItemId] int itemId, ExchangeDisclaimer disclaimer)
        {
            _exchangeServerController.UpdateExchangeDisclaimer(itemId, disclaimer);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Write)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_server_disclaimers, RoleAccessType.Write)]
        public async Task UpdateExchangeServerDisclaimer([OrgItemId] int orgItemId, ExchangeDisclaimer disclaimer)
        {
            // The parameter is named orgItemId rather than itemId. Because ASP.NET Core binds by
            // parameter name, clients must send that exact field name for this action and its Add
            // counterpart.
            await _exchangeServerController.UpdateExchangeServerDisclaimer(orgItemId, disclaimer);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Modify)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_server_disclaimers, RoleAccessType.Modify)]
        public async Task AddExchangeServerDisclaimer([OrgItemId] int orgItemId, ExchangeDisclaimer disclaimer)
        {
            await _exchangeServerController.AddExchangeServerDisclaimer(orgItemId, disclaimer);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Delete)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_server_disclaimers, RoleAccessType.Delete)]
        public void DeleteExchangeDisclaimer([OrgItemId] int itemId, int exchangeDisclaimerId)
        {
            // The call returns nothing, so failures reach the caller only as exceptions.
            _exchangeServerController.DeleteExchangeDisclaimer(itemId, exchangeDisclaimerId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_server_disclaimers, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeDisclaimer GetExchangeDisclaimer([OrgItemId] int itemId, int exchangeDisclaimerId)
        {
            // The disclaimer is addressed by organization item id and disclaimer id together.
            return _exchangeServerController.GetExchangeDisclaimer(itemId, exchangeDisclaimerId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_server_disclaimers, RoleAccessType.Read)]
        [AiExposed]
        public List<ExchangeDisclaimer> GetExchangeDisclaimers([OrgItemId] int itemId)
        {
            // Three permission attributes are declared, and the list comes back unchanged.
            return _exchangeServerController.GetExchangeDisclaimers(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Modify)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_server_disclaimers, RoleAccessType.Modify)]
        public int SetExchangeAccountDisclaimerId([OrgItemId] int itemId, int AccountID, int ExchangeDisclaimerId)
        {
            // Parameter names AccountID and ExchangeDisclaimerId are the binding keys clients must
            // send, so changing their casing or spelling changes the request contract.
            return _exchangeServerController.SetExchangeAccountDisclaimerId(itemId, AccountID, ExchangeDisclaimerId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_server_disclaimers, RoleAccessType.Read)]
        [AiExposed]
        public int GetExchangeAccountDisclaimerId([OrgItemId] int itemId, int AccountID)
        {
            // Returns the disclaimer id assigned to the account as an integer.
            return _exchangeServerController.GetExchangeAccountDisclaimerId(itemId, AccountID);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public ResultObject SetPicture([OrgItemId] int itemId, int accountId, byte[] picture)
        {
            // The picture bytes are forwarded without any size or format check here.
            return _exchangeServerController.SetPicture(itemId, accountId, picture);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_servers_stats, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public BytesResult GetPicture([OrgItemId] int itemId, int accountId)
        {
            // Returns a BytesResult, so a missing picture can be reported inside the result rather
            // than as an exception.
            return _exchangeServerController.GetPicture(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.smtp_route_view, RoleAccessType.Read)]
        [AiExposed]
        public SenderBasedRoute GetRouteForDomain(int domainId)
        {
            // The public action name says Route while the controller method says Sbr. Both refer
            // to the same per-domain record.
            return _exchangeServerController.GetSbrForDomain(domainId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.smtp_route_view, RoleAccessType.Write)]
        public int SetRouteForDomain(int domainId, int routeId)
        {
            // The fixed true argument is always supplied by this route.
            return _exchangeServerController.SetSbrForDomain(domainId, routeId, true);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.smtp_route_view, RoleAccessType.Write)]
        public void DeleteRouteFromDomain([OrgItemId] int itemId, int domainId)
        {
            // Unlike the get and set actions, deletion also takes the organization item id next to
            // the domain id.
            _exchangeServerController.DeleteSbrFromDomain(itemId, domainId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.smtp_route_view, RoleAccessType.Read)]
        [AiExposed]
        public bool IsSbrInstalled(int exchangeServiceId)
        {
            // Checks by the service id, which is not an organization item id.
            return _exchangeServerController.IsSbrInstalled(exchangeServiceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.smtp_route_view, RoleAccessType.Write)]
        public void InstallSbrDll(int exchangeServiceId, string esUrl, string apiKey, int logLevel, int refreshInterval)
        {
            // The URL, key, log level and refresh interval are forwarded together. Nothing is
            // validated or stored by this action.
            _exchangeServerController.InstallSbrDll(exchangeServiceId, esUrl, apiKey, logLevel, refreshInterval);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.smtp_route_view, RoleAccessType.Write)]
        public void UninstallSbrDll(int exchangeServiceId)
        {
            // Takes the same service id as the install and check actions.
            _exchangeServerController.UninstallSbrDll(exchangeServiceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.smtp_route_view, RoleAccessType.Write)]
        public void UpdateSbrsOfEmailRoute([PackageId(false)] int packageId, int routeId)
        {
            // Applies a route to every relevant record under the package.
            _exchangeServerController.UpdateSbrsOfEmailRoute(packageId, routeId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns the external login identity (e.g. SSO subject) of the specified type for the given Exchange account. Use this to check whether an account is linked to an external identity provider.")]
        public string GetExternalLoginIdentity(ExternalLoginType type, [ExchangeAccountId] int accountId)
        {
            // Reads the identity linked to the account for one login type.
            return _exchangeServerController.GetExternalLoginIdentity(type, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void AssociateExternalLogin(ExternalLoginType type, [ExchangeAccountId] int accountId, string identity)
        {
            // Links the given identity string to the account for the chosen login type.
            _exchangeServerController.AssociateExternalLogin(type, accountId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void DissociateExternalLogin(ExternalLoginType type, [ExchangeAccountId] int accountId)
        {
            // Removes the link for one login type only; links of other types are left in place.
            _exchangeServerController.DissociateExternalLogin(type, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public FullExchangeAccount GetExchangeAccountByExternalIdentity(ExternalLoginType type, string identity)
        {
            // The account is found from the external identity alone. Its organization is then
            // checked through ItemID, and an inaccessible or missing account gives null.
            FullExchangeAccount account = _exchangeServerController.GetExchangeAccountByExternalIdentity(type, identity);
            if (account == null || !_securityContext.HasAccessToOrganization(account.ItemID))
            {
                return null;
            }
            return account;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Read)]
        [AiExposed]
        public bool CheckRecipientExist([OrgItemId] int itemId, string identity)
        {
            // All dynamic-group and recipient actions share this one permission key, with the
            // access type chosen per verb.
            return _exchangeServerController.CheckRecipientExist(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Read)]
        [AiExposed]
        public List<ExchangeDynamicDistributionGroup> GetDynamicDistributionGroups([OrgItemId] int itemId)
        {
            return _exchangeServerController.GetDynamicDistributionGroups(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Modify)]
        public string CreateDynamicDistributionGroup([OrgItemId] int itemId, ExchangeDynamicDistributionGroup group)
        {
            // Creation returns a string from the controller rather than an integer id.
            return _exchangeServerController.CreateDynamicDistributionGroup(itemId, group);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Write)]
        public bool UpdateDynamicDistributionGroup([OrgItemId] int itemId, ExchangeDynamicDistributionGroup group)
        {
            // The update outcome is the controller's boolean, passed back unchanged.
            return _exchangeServerController.UpdateDynamicDistributionGroup(itemId, group);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeDynamicDistributionGroup GetDynamicDistributionGroup([OrgItemId] int itemId, string identity)
        {
            // Groups are addressed by string identity rather than by integer account id.
            return _exchangeServerController.GetDynamicDistributionGroup(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Delete)]
        public bool RemoveDynamicDistributionGroup([OrgItemId] int itemId, string identity)
        {
            // Removal uses Delete access and the same string identity as the read.
            return _exchangeServerController.RemoveDynamicDistributionGroup(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns the MailTip configuration for the specified dynamic distribution group. Use this to read the message displayed to senders before they email the group.")]
        public ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip([OrgItemId] int itemId, string identity)
        {
            return _exchangeServerController.GetDynamicDistributionGroupMailTip(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Write)]
        public bool UpdateDynamicDistributionGroupMailTip([OrgItemId] int itemId, ExchangeDynamicDistributionGroupMailTip group)
        {
            // The whole MailTip object is forwarded for the organization item id.
            return _exchangeServerController.UpdateDynamicDistributionGroupMailTip(itemId, group);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns the delivery management settings (accept/reject senders, authentication requirement) for the specified dynamic distribution group. Use this to read inbound message restrictions.")]
        public ExchangeDynamicDistributionGroupDeliveryManagement
            GetDynamicDistributionGroupDeliveryManagement([OrgItemId] int itemId, string identity)
        {
            return _exchangeServerController.GetDynamicDistributionGroupDeliveryManagement(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Write)]
        public bool UpdateDynamicDistributionGroupDeliveryManagement([OrgItemId] int itemId, ExchangeDynamicDistributionGroupDeliveryManagement group)
        {
            // Accepts the delivery-management model in full, matching the shape returned by the
            // read above.
            return _exchangeServerController.UpdateDynamicDistributionGroupDeliveryManagement(itemId, group);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns the delegation settings (send-as, send-on-behalf) for the specified dynamic distribution group. Use this to review who can send messages as the group.")]
        public ExchangeDynamicDistributionGroupDelegation
            GetDynamicDistributionGroupDelegation([OrgItemId] int itemId, string identity)
        {
            return _exchangeServerController.GetDynamicDistributionGroupDelegation(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Write)]
        public bool UpdateDynamicDistributionGroupDelegation([OrgItemId] int itemId, ExchangeDynamicDistributionGroupDelegation group)
        {
            // The delegation model is forwarded whole, so any field left empty by the client
            // reaches the controller empty.
            return _exchangeServerController.UpdateDynamicDistributionGroupDelegation(itemId, group);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns the moderation/message-approval settings for the specified dynamic distribution group. Use this to read the moderator list and approval rules before changing them.")]
        public ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval([OrgItemId] int itemId, string identity)
        {
            return _exchangeServerController.GetDynamicDistributionGroupMessageApproval(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Write)]
        public bool UpdateDynamicDistributionGroupMessageApproval([OrgItemId] int itemId, ExchangeDynamicDistributionGroupMessageApproval group)
        {
            // The approval model is forwarded whole, so the client should send the complete
            // settings.
            return _exchangeServerController.UpdateDynamicDistributionGroupMessageApproval(itemId, group);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns the email-address options for the specified dynamic distribution group. Use this to read the primary and proxy addresses configured on the group.")]
        public ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions([OrgItemId] int itemId, string identity)
        {
            return _exchangeServerController.GetDynamicDistributionGroupEmailOptions(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_pwd_polices_view, RoleAccessType.Write)]
        public bool UpdateDynamicDistributionGroupEmailOptions([OrgItemId] int itemId, ExchangeDynamicDistributionGroupEmailOptions group)
        {
            // The email-options model is passed through unchanged.
            return _exchangeServerController.UpdateDynamicDistributionGroupEmailOptions(itemId, group);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeTransportRuleMinMaxPriorityModel GetTransportRulesMinMaxPriority([OrgItemId] int itemId, bool isO365)
        {
            // This is the only action that calls the static helper with _taskManager and
            // _dataProvider instead of the injected controller. The second argument is a literal
            // true.
            return ExchangeCommonHelper.GetTransportRulesMinMaxPriority(itemId, true, _taskManager, _dataProvider);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns all transport rules defined for the specified Exchange organization. Use this to browse rules and optionally include only basic info for faster list rendering.")]
        public List<ExchangeTransportRule> GetTransportRules([OrgItemId] int itemId, bool getOnlyBasicInfo = true)
        {
            // getOnlyBasicInfo defaults to true for lists, so an omitted flag yields the lighter
            // result.
            return _exchangeServerController.GetTransportRules(itemId, getOnlyBasicInfo);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns details for a single transport rule by identity in the specified Exchange organization. Use this to load a rule's full conditions and actions before editing.")]
        public ExchangeTransportRule
            GetTransportRule([OrgItemId] int itemId, string identity, bool getOnlyBasicInfo = false)
        {
            // The single-rule read defaults the same flag to false, so an omitted value returns
            // full detail.
            return _exchangeServerController.GetTransportRule(itemId, identity, getOnlyBasicInfo);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Modify)]
        public string CreateTransportRule([OrgItemId] int itemId, ExchangeTransportRule rule)
        {
            // Creation returns the new rule's string identity from the controller.
            return _exchangeServerController.CreateTransportRule(itemId, rule);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Write)]
        public bool UpdateTransportRule([OrgItemId] int itemId, ExchangeTransportRule rule)
        {
            return _exchangeServerController.UpdateTransportRule(itemId, rule);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Delete)]
        public bool RemoveTransportRule([OrgItemId] int itemId, string identity)
        {
            // Removal uses Delete access and the string identity.
            return _exchangeServerController.RemoveTransportRule(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Write)]
        public bool EnableTransportRule([OrgItemId] int itemId, string identity)
        {
            return _exchangeServerController.EnableTransportRule(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Write)]
        public bool DisableTransportRule([OrgItemId] int itemId, string identity)
        {
            // Enable and disable take the same arguments and return the controller's boolean.
            return _exchangeServerController.DisableTransportRule(itemId, identity);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_environment, RoleAccessType.Write)]
        public bool MoveTransportRule([OrgItemId] int itemId, string identity, bool moveDown)
        {
            // moveDown true moves the rule down, while the mailbox-rule mover above uses moveUp.
            // The two flags are opposite in meaning.
            return _exchangeServerController.MoveTransportRule(itemId, identity, moveDown);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void SetEmailSecurityForMultipleUsers([OrgItemId] int itemId, List<int> accountIds,
                                                     bool security, bool restoreDailyJournalEmailState)
        {
            // Applies one security setting to every listed account. The list is not checked here
            // against itemId.
            _exchangeServerController.SetEmailSecurityForMultipleUsers(itemId, accountIds, security,
                                                                      restoreDailyJournalEmailState);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int SetEmailSecurity([OrgItemId] int itemId, int accountId, bool security,
                                    bool restoreDailyJournalEmailState = false)
        {
            // restoreDailyJournalEmailState defaults to false when the caller omits it.
            return _exchangeServerController.SetEmailSecurity(itemId, accountId, security, restoreDailyJournalEmailState);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns true when email security (anti-spam/anti-malware protection) is enabled for the specified Exchange account. Use this to check the current security state before toggling it.")]
        public bool IsEmailSecurityEnabled([OrgItemId] int itemId, int accountId)
        {
            // Returns the controller's boolean for the account.
            return _exchangeServerController.IsEmailSecurityEnabled(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void SetDailyJournalEmailForMultipleUsers([OrgItemId] int itemId, List<int> accountIds,
                                                         bool enabled,
                                                         EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            // One enabled flag and frequency apply to the whole list.
            _exchangeServerController.SetDailyJournalEmailForMultipleUsers(itemId, accountIds, enabled, frequency);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int EnableDailyJournalEmail([OrgItemId] int itemId, int accountId,
                                           EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            // Enabling takes the frequency, while disabling below takes none.
            return _exchangeServerController.EnableDailyJournalEmail(itemId, accountId, frequency);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public int DisableDailyJournalEmail([OrgItemId] int itemId, int accountId)
        {
            return _exchangeServerController.DisableDailyJournalEmail(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns true when the daily journal email (recipient protection report) is enabled for the specified Exchange account. Use this to check the report-delivery state before changing it.")]
        public bool IsDailyJournalEmailEnabled([OrgItemId] int itemId, int accountId, bool dbCheckOnly = false)
        {
            // dbCheckOnly defaults to false. The flag is forwarded so the controller can choose
            // how to answer.
            return _exchangeServerController.IsDailyJournalEmailEnabled(itemId, accountId, dbCheckOnly);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed("On-premises Exchange Server — Returns the recipient protection report (blocked/quarantined message summary) for the specified Exchange account. Use this to surface recent email-security activity to the user.")]
        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport([OrgItemId] int itemId, int accountId)
        {
            // Returns the report object for the account as the controller builds it.
            return _exchangeServerController.GetRecipientProtectionReport(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeMailboxUsageLimitOnly GetExchangeMailboxUsageAndLimitOnly([OrgItemId] int itemId, int accountId)
        {
            // Returns only the usage and the limit for the account as the controller supplies
            // them.
            return _exchangeServerController.GetExchangeMailboxUsageAndLimitOnly(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mailboxes_view, RoleAccessType.Write)]
        public void SetSignatureBlockLocal([OrgItemId] int itemId, int accountId, bool blockLocal)
        {
            // Sets a single boolean on the account.
            _exchangeServerController.SetSignatureBlockLocal(itemId, accountId, blockLocal);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Write)]
        public async Task UpdateOrganizationEmailDisclaimerSettings([OrgItemId] int itemId,
                                                                    ExchangeDisclaimerSettings settings,
                                                                    bool updateAccountsWithoutDisclaimer)
        {
            // updateAccountsWithoutDisclaimer is forwarded next to the settings. The request
            // finishes once the awaited update does.
            await _exchangeServerController.UpdateOrganizationEmailDisclaimerSettings(itemId, settings,
                                                           updateAccountsWithoutDisclaimer);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Write)]
        public async Task AddDisclaimerMember([OrgItemId] int orgItemId, int accountId, int disclaimerId)
        {
            // Membership changes are awaited, so their faults surface as the request's error.
            await _exchangeServerController.AddDisclaimerMember(orgItemId, accountId, disclaimerId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_disclaimers_view, RoleAccessType.Write)]
        public async Task RemoveDisclaimerMember([OrgItemId] int orgItemId, int accountId, int disclaimerId)
        {
            // The same three arguments as adding, in the same order.
            await _exchangeServerController.RemoveDisclaimerMember(orgItemId, accountId, disclaimerId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_models_remote_powerplshell_mailboxes, RoleAccessType.Read)]
        [AiExposed]
        public SimpleExchangeAccount GetNotDeletedSimpleExchangeAccount(string login)
        {
            // Looked up by login under its own permission. The result is returned without an
            // organization filter in this action.
            return _exchangeServerController.GetNotDeletedSimpleExchangeAccount(login);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_models_remote_powerplshell_mailboxes, RoleAccessType.Read)]
        [AiExposed]
        public SimpleExchangeAccountLite GetNotDeletedSimpleExchangeAccountLite(string login)
        {
            // A lighter variant of the lookup above, taking the same login.
            return _exchangeServerController.GetNotDeletedSimpleExchangeAccountLite(login);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_models_remote_powerplshell_mailboxes, RoleAccessType.Read)]
        [AiExposed]
        public EmailSignatureSettings GetEmailSignatureSettings(int accountId)
        {
            // Takes only an account id. The organization is not asked for or checked here.
            return _exchangeServerController.GetEmailSignatureSettings(accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.exchange_mobile_devices_view, RoleAccessType.Read)]
        [AiExposed]
        public SimpleExchangeAccountLite GetSimpleExchangeAccountLite(string userPrincipalName)
        {
            // The account is found by principal name alone, so its organization is known only once
            // the record is fetched.
            SimpleExchangeAccountLite account = _exchangeServerController.GetSimpleExchangeAccountLite(userPrincipalName);
            // A missing account and an account outside the caller's organizations both return
            // null, read through the ItemID property of this type.
            if (account == null || !_securityContext.HasAccessToOrganization(account.ItemID))
            {
                return null;
            }
            return account;
        }
    }
}
