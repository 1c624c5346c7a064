/*
 * Handles the bot's per-organization admin and identity work: deciding whether an email's account
 * is a VIP of the ticket's company, switching bot admin flags, issuing JWTs and gathering user and
 * RDS details. Bot admin rights are carried by a single service peer user per organization, found
 * only by a username built from a prefix plus the org item id. UpdateBotUserAdminRole creates that
 * peer when an admin is enabled and deletes it once the org's admin count drops to zero, while
 * IssueJwtTokenForBotAdminOrgUser creates it on demand and issues the token for it. Most public
 * entry points resolve an account, treat it as missing when LacksAccessToOrganization holds for
 * its org, and log through the task manager, rethrowing after logging unexpected errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.Providers.Base.RemoteDesktopServices;
using CalledUser = TalleRex.EnterpriseServer.Base.Bot.CynedexAuth.PeerUser;
using OrgUserInfo = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.Bot;

/// <summary>
/// Responsible for managing bot-related tasks and interactions with the database,
/// including adding, updating, retrieving, and logging chat sessions.
/// </summary>
public partial class BotController : IBotController
{
    /// <summary>
    /// Returns true only when the email resolves to an accessible account, that account is flagged
    /// VIP, and its org matches the ticket's company; every other path returns false, and only
    /// unexpected exceptions escape, after being logged.
    /// </summary>
    public bool IsUserVip(string email, string orgName, string companyIdentifier = null)
    {
        using var task = _taskManager.StartTask("BOT", nameof(IsUserVip), email);
        _taskManager.WriteParameter("CompanyIdentifier", companyIdentifier);
        _taskManager.WriteParameter("CompanyName", orgName);
        try
        {
            // A blank or whitespace email returns false before any lookup; the using declaration
            // still closes the task.
            if (string.IsNullOrWhiteSpace(email)) return false;
            // Resolve the target user's org by UPN first. Accounts with a non-UPN mailbox
            // (e.g. microsoft.exchange:<guid>) require the UPN path; keep GetAccountByEmail
            // as a fallback for any account where UPN isn't populated.
            var account = _orgController.GetAccountByUserPrincipalName(email)
                       ?? _orgController.GetAccountByEmail(email);

            // An account in an org the caller cannot access is reported and handled exactly like a
            // missing account, so the two cases give the same false result.
            if (account == null || LacksAccessToOrganization(account.ItemId))
            {
                _taskManager.Write($"No account for '{email}'. Return false.");
                return false;
            }
            // The VIP flag comes from a second lookup by AccountId rather than from the resolved
            // account; a missing account or a null flag counts as not VIP.
            var isVip = _orgController.GetAccountById(account.AccountId)?.IsVIP ?? false;
            var org = _orgController.GetOrganization(account.ItemId);
            // Org or owner may be null here; their fields then reach the company match as nulls,
            // which can never match on their own.
            var user = org != null ? _userController.GetUser(org.UserId) : null;

            _taskManager.Write(
                $"Account {account.AccountId} in org {account.ItemId} '{org?.Name}', customer {user?.UserId} " +
                $"'{user?.CompanyName}' linked to '{user?.ConnectWiseCompanyId}', isVip = {isVip}");

            // Example: owner identifier "100" and ticket identifier " 100 " match after trimming,
            // so names are ignored; owner "100" against ticket "200" returns false even when the
            // names agree.
            var belongsToTicketCompany = BelongsToTicketCompany(org?.Name, user?.CompanyName, user?.ConnectWiseCompanyId, companyIdentifier, orgName);
            if (!belongsToTicketCompany)
            {
                _taskManager.Write($"Org {account.ItemId} is not the ticket's company '{companyIdentifier}' / '{orgName}'. Return false.");
                return false;
            }

            return isVip;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }
    /// Does this customer account belong to the ticket's company? We PREFER the unique CW
    /// account identifier (the org's linked ConnectWiseCompanyId == ticket Identifier), so
    /// renaming/abbreviating the org display name can never flip a
    /// VIP customer to non-VIP. The rename only ever changes the name, never the identifier.
    /// Name matching remains the fallback when an identifier is unavailable. Matches either
    /// the org user's CompanyName or the org name.
    internal static bool BelongsToTicketCompany(string orgName, string customerCompanyName, string customerConnectWiseCompanyId,
        string ticketCompanyIdentifier, string ticketCompanyName)
    {
        // Both values must be non-blank, then they are compared trimmed and case-insensitively, so
        // " Alpha Ltd " equals "alpha ltd" while two empty values never count as equal.
        bool Same(string a, string b) => !string.IsNullOrWhiteSpace(a) && !string.IsNullOrWhiteSpace(b)
            && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        // Primary: unique CW account identifier (immune to org renames/abbreviation).
        if (!string.IsNullOrWhiteSpace(customerConnectWiseCompanyId)
            && !string.IsNullOrWhiteSpace(ticketCompanyIdentifier))
        {
            // Once both identifiers are present the result rests on them alone; the name fallback
            // below is reached only when either side is blank.
            return Same(customerConnectWiseCompanyId, ticketCompanyIdentifier);
        }

        // Fallback: company display name (legacy / no identifier available).
        return Same(customerCompanyName, ticketCompanyName) || Same(orgName, ticketCompanyName);
    }

    /// <summary>
    /// The account must exist, sit in the given itemId and be accessible, or ArgumentException is
    /// thrown before any write; when it does not throw, it returns true.
    /// </summary>
    public bool UpdateBotUserAdminRole(int itemId, int accountId, bool isAdmin, bool isBotDebugEnabled)
    {
        var account = _orgController.GetAccountById(accountId);
        if (account == null || account.ItemId != itemId || LacksAccessToOrganization(account.ItemId))
            throw new ArgumentException($"No account found for accountId: {accountId}");

        // The flag is written before GetBotAdminCount runs, so the count below already reflects
        // this change.
        _db.UpdateBotUserAdminRole(itemId, accountId, isAdmin, isBotDebugEnabled);

        if (isAdmin)
        {
            // Ensure a service peer exists for this org so tickets from non-admin org users
            // can be authorized against the role assigned here (not the email-matched peer).
            _taskManager.Write($"IsBotAdmin enabled for accountId={accountId}, orgItemId={itemId} — ensuring service peer exists");
            // Safe to call repeatedly: an existing peer for the org is reused rather than
            // duplicated.
            GetOrCreateBotAdminServicePeer(itemId);
        }
        else
        {
            // Example: with two admins, disabling one leaves a count of 1 and the peer stays;
            // disabling the last leaves 0 and the peer is deleted.
            var remainingAdmins = _db.GetBotAdminCount(itemId);
            _taskManager.Write($"IsBotAdmin disabled for accountId={accountId}, orgItemId={itemId} — remaining Bot Admins in org: {remainingAdmins}");
            if (remainingAdmins == 0)
            {
                _taskManager.Write($"Last Bot Admin removed for orgItemId={itemId} — deleting service peer");
                DeleteBotAdminServicePeer(itemId);
            }
            else
            {
                _taskManager.Write($"Service peer kept for orgItemId={itemId} — {remainingAdmins} Bot Admin(s) still active");
            }
        }
        return true;
    }

    /// <summary>
    /// This name is the only key used to find the peer, so creation, lookup and deletion must all
    /// build it through this method; org 42 gives the prefix followed by "42".
    /// </summary>
    private string GetBotAdminServicePeerUsername(int orgItemId) => $"{BotAdminServicePeerPrefix}{orgItemId}";

    /// <summary>
    /// Returns the user id of the existing or new peer. It looks up by username first so repeated
    /// calls add no duplicate; otherwise the org and its owner must exist or ArgumentException is
    /// thrown.
    /// </summary>
    private int GetOrCreateBotAdminServicePeer(int orgItemId)
    {
        var peerUsername = GetBotAdminServicePeerUsername(orgItemId);
        var existing = _userController.GetUserByUsernameInternally(peerUsername);
        if (existing != null)
        {
            _taskManager.Write($"Bot Admin service peer already exists: orgItemId={orgItemId}, userId={existing.UserId}");
            return existing.UserId;
        }

        var org = _orgController.GetOrganization(orgItemId);
        if (org == null)
            throw new ArgumentException($"Organization not found for orgItemId={orgItemId}");

        var orgOwner = _userController.GetUser(org.UserId);
        if (orgOwner == null)
            throw new ArgumentException($"Org owner not found for orgItemId={orgItemId}, ownerId={org.UserId}");

        // The peer takes the org owner's company identifier, so its customer scope follows the
        // owner's. The password passed to AddUser is a fresh random GUID string that is neither
        // stored nor returned here.
        var serviceUser = new UserInfo
        {
            Username = peerUsername,
            FirstName = "Bot Admin",
            LastName = $"Service [{orgItemId}]",
            Email = $"bot-svc-{orgItemId}@bot-service.example",
            Role = UserRole.User,
            Status = UserStatus.Active,
            IsPeer = true,
            PeerRoleId = 0, // Full access
            OwnerId = org.UserId, // Owned by org owner so DB's peer auth EXISTS check passes
            ConnectWiseCompanyId = orgOwner.ConnectWiseCompanyId
        };

        // AddUser runs through ExecuteBehalf with the fixed id 1 rather than the caller's own
        // context; a result of zero or less is treated as an error code and thrown.
        int userId = _securityContext.ExecuteBehalf(1,
            () => _userController.AddUser(serviceUser, false, Guid.NewGuid().ToString("N"), false, null));
        if (userId <= 0)
            throw new Exception($"Failed to create Bot Admin service peer for orgItemId={orgItemId}: error code {userId}");

        _taskManager.Write($"Bot Admin service peer created: orgItemId={orgItemId}, userId={userId}, cwCompany={orgOwner.ConnectWiseCompanyId}");
        return userId;
    }

    /// <summary>
    /// Does nothing but log when no peer exists, so a second delete for the same org is harmless;
    /// deletion also runs through ExecuteBehalf with id 1.
    /// </summary>
    private void DeleteBotAdminServicePeer(int orgItemId)
    {
        var peerUsername = GetBotAdminServicePeerUsername(orgItemId);
        var existing = _userController.GetUserByUsernameInternally(peerUsername);
        if (existing == null)
        {
            _taskManager.Write($"No Bot Admin service peer found for orgItemId={orgItemId} — nothing to delete");
            return;
        }

        _securityContext.ExecuteBehalf(1,
            () => _userController.DeleteUser(existing.UserId, null, true, null));
        _taskManager.Write($"Bot Admin service peer deleted: orgItemId={orgItemId}, userId={existing.UserId}");
    }

    /// <summary>
    /// The token is issued for the org's shared service peer, not for the account itself, so every
    /// bot admin of one org gets a token for the same user; calling it can create that peer as a
    /// side effect.
    /// </summary>
    public JwtTokenResponse IssueJwtTokenForBotAdminOrgUser(int accountId)
    {
        using var task = _taskManager.StartTask("BOT", nameof(IssueJwtTokenForBotAdminOrgUser), accountId);
        try
        {
            var account = _orgController.GetAccountById(accountId);
            if (account == null || LacksAccessToOrganization(account.ItemId))
            {
                throw new ArgumentException($"No account found for accountId: {accountId}");
            }

            var org = _orgController.GetOrganization(account.ItemId);
            if (org == null)
            {
                throw new ArgumentException($"No organization found for accountId: {accountId}");
            }

            // The peer is keyed by org.Id here, while UpdateBotUserAdminRole keys it by the itemId
            // it receives.
            var servicePeerId = GetOrCreateBotAdminServicePeer(org.Id);
            _taskManager.Write($"Issuing Bot Admin JWT for service peer: orgItemId={org.Id}, servicePeerUserId={servicePeerId}");
            return _auth.IssueJwtTokenForUser(servicePeerId);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Builds an in-memory peer with all permissions but with customers limited to the org owner's
    /// company identifier. A missing org, owner or identifier leaves that list empty rather than
    /// widening scope.
    /// </summary>
    private CalledUser BuildBotAdminPeer(int orgItemId)
    {
        try
        {
            var org = _orgController.GetOrganization(orgItemId);
            var orgOwner = org != null ? _userController.GetUser(org.UserId) : null;
            var cwCompanyId = orgOwner?.ConnectWiseCompanyId;
            // A blank identifier yields an empty array, not null.
            string[]? cwCompanyIds = !string.IsNullOrWhiteSpace(cwCompanyId) ? [cwCompanyId] : [];
            _taskManager.Write($"Bot Admin peer: orgItemId={orgItemId}, cwCompanyId={cwCompanyId ?? "(none)"}");
            return new CalledUser
            {
                FromPartnerOrg = false,
                PermissionsAllowed = new PermissionsAllowed { AllPermissionsAllowed = true },
                CustomersAllowed = new CustomersAllowed
                {
                    AllCustomersAllowed = false,
                    ConnectWiseCompanies = cwCompanyIds
                }
            };
        }
        catch (Exception ex)
        {
            // On any exception the fallback keeps full permissions and AllCustomersAllowed false
            // but leaves the company list unset.
            _taskManager.WriteWarning($"BuildBotAdminPeer failed for org {orgItemId}: {ex.Message} — falling back to full-permissions/no-company-scope", Array.Empty<string>());
            return new CalledUser
            {
                FromPartnerOrg = false,
                PermissionsAllowed = new PermissionsAllowed { AllPermissionsAllowed = true },
                CustomersAllowed = new CustomersAllowed { AllCustomersAllowed = false }
            };
        }
    }

    /// <summary>
    /// Reads PartnerOrgId from the "PartnerOrgSettings" group; returns null when the settings are
    /// missing or the value is empty, without calling the org controller.
    /// </summary>
    private Organization GetPartnerOrg()
    {
        var settingsInternal = _systemController.GetSystemSettingsInternal("PartnerOrgSettings", true);
        var partnerOrgId = settingsInternal?.GetValueOrDefault("PartnerOrgId", string.Empty);
        if (!string.IsNullOrEmpty(partnerOrgId))
        {
            return _orgController.GetOrganizationById(partnerOrgId);
        }
        return null;
    }

    /// <summary>
    /// The MCP/Bot surface only exposes three permission values:
    ///   * -1 sentinel (no real role: Bot Admin service peer) → no permissions
    ///   * 0  Full access                                     → AllPermissionsAllowed=true
    ///   * >0 real role                                       → the resolved modules
    /// Never returns an exception or null — admins must always know an empty result set is
    /// because of permissions, not because of bad data.
    /// </summary>
    private PermissionsAllowed GetPermissionsAllowed(UserInfo peer)
    {
        // The effective role id chooses one of the three shapes described above; only the positive
        // case reads modules from storage.
        var roleId = _securityContext.GetEffectivePeerRoleId(peer);
        if (roleId < 0)
        {
            // An empty, non-null list lets callers enumerate permissions without a null check.
            return new PermissionsAllowed
            {
                AllPermissionsAllowed = false,
                Permissions = new List<PeerRoleModule>()
            };
        }

        if (roleId == 0)
        {
            return new PermissionsAllowed { AllPermissionsAllowed = true };
        }

        return new PermissionsAllowed
        {
            AllPermissionsAllowed = false,
            Permissions = _userController.GetPeerRoleModules(roleId)
        };
    }

    /// <summary>
    /// Administrators get every customer. Resellers get the company identifiers of the users
    /// GetUsers returns for them, and any other role gets only its own identifier. Users without an
    /// identifier are dropped, so the array can be empty.
    /// </summary>
    private CustomersAllowed GetCustomersAllowed(UserInfo peerOwner)
    {
        if (peerOwner.Role == UserRole.Administrator)
        {
            return new CustomersAllowed { AllCustomersAllowed = true };
        }

        var users = new List<UserInfo>();
        if (peerOwner.Role != UserRole.Reseller)
        {
            // For non-resellers the owner's record is re-read by Id rather than taken from the
            // argument.
            users.Add(_userController.GetUser(peerOwner.Id));
        }
        else
        {
            users = _userController.GetUsers(peerOwner.Id, true, false, false);
        }

        return new CustomersAllowed
        {
            AllCustomersAllowed = false,
            ConnectWiseCompanies = users.Where(x => !string.IsNullOrWhiteSpace(x.ConnectWiseCompanyId)).Select(c => c.ConnectWiseCompanyId).ToArray(),
        };
    }

    /// <summary>
    /// For each id it resolves the user, finds the org account by the user's email and reads tenant
    /// and account settings. Ids that fail lookup, fail the access check or throw are logged and
    /// skipped, so the result can be shorter than the input, keeping input order for the ids that
    /// succeed.
    /// </summary>
    public List<BotUserLite> GetUsersInfoByUserIds(int[] userIds)
    {
        // The ?? [] lets the task be started and logged before the null check below runs.
        using var task = _taskManager.StartTask("BOT", nameof(GetUsersInfoByUserIds), string.Join(",", userIds ?? []));
        var result = new List<BotUserLite>();

        try
        {
            if (userIds == null || userIds.Length == 0)
            {
                _taskManager.Write("No user IDs provided");
                return result;
            }

            foreach (var userId in userIds)
            {
                try
                {
                    _taskManager.Write($"Processing user ID: {userId}");

                    var user = _userController.GetUser(userId);
                    // Here the account is found by email only, unlike the UPN-first lookup in
                    // IsUserVip.
                    var account = user == null ? null
                                            : _orgController.GetAccountByEmail(user.Email);

                    if (account == null || LacksAccessToOrganization(account.ItemId))
                    {
                        _taskManager.WriteWarning($"No linked account found for user ID: {userId}");
                        continue;
                    }

                    _taskManager.Write($"Found linked account: AccountId={account.AccountId}, ItemId={account.ItemId}");

                    var o365Settings = _orgController.GetOrganizationO365Settings(account.ItemId);
                    var currentAccount = _orgController.GetUserGeneralSettings(account.ItemId, account.AccountId);
                    var userInfo = new BotUserLite
                    {
                        TenantId = o365Settings?.TenantId?.ToString("D"),
                        AadUserId = currentAccount?.AzureObjectId
                    };

                    var manager = currentAccount?.Manager;
                    if (manager != null)
                    {
                        // Each address prefers the UPN and falls back to the primary email, the
                        // same rule used for the user's own Email below.
                        userInfo.ManagerEmail = manager.UserPrincipalName ?? manager.PrimaryEmailAddress;
                        userInfo.ManagerAzureObjectId = manager.AzureObjectId;
                    }

                    userInfo.Email = currentAccount.UserPrincipalName ?? currentAccount.PrimaryEmailAddress;

                    result.Add(userInfo);
                    _taskManager.Write($"Successfully retrieved info for user {userId}: TenantId={userInfo.TenantId}, AadUserId={userInfo.AadUserId}, ManagerEmail={userInfo.ManagerEmail}, ManagerAzureObjectId={userInfo.ManagerAzureObjectId}");
                }
                catch (Exception ex)
                {
                    // This inner catch keeps one failing id from stopping the rest; the outer
                    // catch sees only failures outside the loop.
                    _taskManager.WriteError($"Error processing user ID {userId}: {ex.Message}");
                    // Continue processing other users
                }
            }

            // Example: three ids where one has no linked account logs "2 out of 3".
            _taskManager.Write($"Successfully processed {result.Count} out of {userIds.Length} users");
            return result;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Issues a token for the peer user linked in the account's general settings, not for a service
    /// peer. The account must be accessible, be an O365 account and have a PeerId; each failure
    /// logs a warning and throws, and the catch logs it again before rethrowing.
    /// </summary>
    public JwtTokenResponse IssueJwtTokenForLinkedPeerUser(int accountId)
    {
        using var task = _taskManager.StartTask("BOT", nameof(IssueJwtTokenForLinkedPeerUser), accountId);
        try
        {
            var account = _orgController.GetAccountById(accountId);
            if (account == null || LacksAccessToOrganization(account.ItemId))
            {
                _taskManager.WriteWarning($"No Active User found for account: {accountId}");
                throw new Exception($"No Active User found for account: {accountId}");
            }

            if (!account.IsO365Account)
            {
                _taskManager.WriteWarning($"Account '{accountId}' is not an O365 Account");
                throw new Exception($"Account '{accountId}' is not an O365 Account");
            }

            var accountDetails = _orgController.GetUserGeneralSettings(account.ItemId, accountId);
            if (!accountDetails.PeerId.HasValue)
            {
                _taskManager.WriteWarning($"Account '{accountId}' does not have linked Peer account");
                throw new Exception($"Account '{accountId}' does not have linked Peer account");
            }

            return _auth.IssueJwtTokenForUser(accountDetails.PeerId.Value);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error generating credentials for account: {accountId}");
            throw; // Rethrow the exception after logging
        }
    }


    /// <summary>
    /// A peer customer with a positive OwnerId is replaced by its owner, or kept when the owner
    /// lookup returns null, and packages are read for that user. Each package gets the first
    /// service item with type id 29 as its organization; packages without one are still added with
    /// no organization.
    /// </summary>
    private CustomerOrganizationInfo GetCustomerOrganizationInfo(UserInfo customer)
    {
        UserInfo customersOwner = customer.IsPeer && customer.OwnerId > 0
            ? _userController.GetUser(customer.OwnerId) ?? customer
            : customer;

        var customerInfo = new CustomerOrganizationInfo
        {
            Customer = new UserInfo(customersOwner)
        };

        var ds = _packageController.GetRawMyPackages(customersOwner.UserId);
        var userPackages = new List<PackageInfo>();
        ObjectUtils.FillCollectionFromDataSet(userPackages, ds);
        foreach (var package in userPackages)
        {
            var pInfo = new PackageOrganizationInfo { Package = package };

            // A fresh context is created and disposed for each package's single query.
            using (EnterpriseServerContext db = _dbContextFactory.Create())
            {
                var serviceInfo = db.ServiceItems.FirstOrDefault(si => si.ItemTypeID == 29 && si.PackageID == package.PackageId);
                if (serviceInfo != null)
                    pInfo.Organization = new OrgEntities { OrgItemId = serviceInfo.ItemID, OrgItemName = serviceInfo.ItemName };
            }

            customerInfo.Packages.Add(pInfo);
        }

        return customerInfo;
    }

    /// <summary>
    /// Walks the users GetUsers returns for the current security user, then their packages, then
    /// the first service item with type id 29 per package, appending that org's RDS collections.
    /// Packages without such an item, and null or empty collections, add nothing.
    /// </summary>
    private List<RdsCollection> GetAllCustomersRdsCollections()
    {
        List<RdsCollection> organizationRdsCollections = new List<RdsCollection>();
        foreach (var customer in _userController.GetUsers(_securityContext.User.UserId, true, false, false))
        {
            var ds = _packageController.GetRawMyPackages(customer.UserId);
            var userPackages = new List<PackageInfo>();
            ObjectUtils.FillCollectionFromDataSet(userPackages, ds);
            foreach (var package in userPackages)
            {
                using (EnterpriseServerContext db = _dbContextFactory.Create())
                {
                    var serviceInfo = db.ServiceItems.FirstOrDefault(si => si.ItemTypeID == 29 && si.PackageID == package.PackageId);
                    if (serviceInfo == null)
                        continue;

                    var organizationRdsCollection = _remoteDesktopServicesController.GetOrganizationRdsCollections(serviceInfo.ItemID);
                    if (organizationRdsCollection != null && organizationRdsCollection.Count > 0)
                        organizationRdsCollections.AddRange(organizationRdsCollection);
                }
            }
        }
        return organizationRdsCollections;
    }
    /// <summary>
    /// A missing or inaccessible account yields an empty list and a warning, and a null from the
    /// RDS controller is also turned into an empty list, so callers never receive null.
    /// </summary>
    private List<RdsCollection> GetUserOrganizationRdsCollections(int accountId)
    {
        var account = _orgController.GetAccountById(accountId);
        if (account == null || LacksAccessToOrganization(account.ItemId))
        {
            _taskManager.WriteWarning($"No account found for accountId: {accountId}");
            return new List<RdsCollection>();
        }
        return _remoteDesktopServicesController.GetOrganizationRdsCollections(account.ItemId)
            ?? new List<RdsCollection>();

    }
}
