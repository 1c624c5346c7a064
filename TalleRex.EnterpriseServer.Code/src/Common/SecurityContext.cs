using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ResultObjects;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.Common;

public partial class SecurityContext
{
	private readonly IHttpContextAccessor _httpContextAccessor;

	private readonly IDataProvider _dataProvider;

	private readonly Defer<IDbContextFactory> _dbContextFactory;

	private readonly Defer<IUserController> _userController;

	private readonly Defer<IDocumentsController> _documentsController;

	private readonly Defer<IClock> _clock;

	private EnterpriseServerPrincipal? _user;

	private readonly UserInfo AdminUser = new UserInfo
	{
		UserId = 1,
		OwnerId = 0,
		IsPeer = false,
		PeerRoleId = -1,
		Status = UserStatus.Active,
		Role = UserRole.Administrator
	};

	private readonly Dictionary<int, UserRole> _ownerRoles = [];

	private readonly global::System.Collections.Concurrent.ConcurrentDictionary<(int UserId, int ItemId), bool> _grantedItems = new global::System.Collections.Concurrent.ConcurrentDictionary<(int, int), bool>();

	public EnterpriseServerPrincipal User
	{
		get
		{
			return UserOrNull ?? throw new Exception("Authorization failed. Could be incorrect characters in your password.");
		}
	}

	public SecurityContext(IHttpContextAccessor httpContextAccessor, IDataProvider dataProvider, Defer<IDbContextFactory> dbContextFactory, Defer<IUserController> userController, Defer<IDocumentsController> documentsController, Defer<IClock> clock)
	{
		_httpContextAccessor = httpContextAccessor;
		_dataProvider = dataProvider;
		_dbContextFactory = dbContextFactory;
		_userController = userController;
		_documentsController = documentsController;
		_clock = clock;
	}

	// Returns null instead of throwing when no principal has been set.
	private EnterpriseServerPrincipal? UserOrNull
	{
		get
		{
			if (this._user == null && IsWebDavAuth())
			{
				// Under WebDAV authentication with no principal set, the context acts as the
				// administrator account.
				this._user = GetPrincipal(AdminUser);
			}
			return this._user;
		}
	}

	public const string ROLE_ADMINISTRATOR = "Administrator";

	public const string ROLE_RESELLER = "Reseller";

	public const string ROLE_USER = "User";

	public const string CONTEXT_USER_INFO = "CONTEXT_USER_INFO";

	public const int AdminId = 1;

	// Internal system calls; resolved to the administrator account.
	public const int SystemActorId = -1;

	public const string BotServicePeerUsernamePrefix = "__bot-svc-";

	public bool HasPeerPerm(PeerPerm perm, RoleAccessType accessType = RoleAccessType.View)
	{
		EnterpriseServerPrincipal enterpriseServerPrincipal = User;
		PeerPermContext accountType = GetAccountType(enterpriseServerPrincipal);
		return HasPeerPerm(enterpriseServerPrincipal.PeerRoleId, accountType, perm, accessType, enterpriseServerPrincipal.IsBotServicePeer);
	}

    private bool HasPeerPerm(int peerRoleId, PeerPermContext accountType, PeerPerm perm,
        RoleAccessType accessType, bool isBotServicePeer)
    {
        // A negative role id never grants a permission.
        if (peerRoleId < 0)
        {
            return false;
        }

        // Filter by account type — perms tagged for a different account type are not available to this caller.
        if (!perm.IsAvailableTo(accountType))
        {
            return false;
        }

        // A missing peer role resolves to the account type's system role; a supplied id is used as-is.
        // A resolved id of 0 grants every permission.
        int effectivePeerRoleId = isBotServicePeer && peerRoleId == 0
            ? 0
            : GetEffectivePeerRoleId(peerRoleId, accountType);
        if (effectivePeerRoleId == 0)
            return true;

        var attr = perm.GetAttr();
        // The stored level for the page and control must reach the required level; Required lowers
        // a presence perm to View.
        return this._dataProvider.GetPeerRoleAccess(effectivePeerRoleId, attr.Page, attr.Control)
               >= (int)Required(attr, accessType);
    }

    // Null peer-role id → that account type's system role id; a *supplied* id passes through
    // unchanged (strict, no assignability fallback). 0 when no data provider is wired or the
    // system role is missing from the database.
    public int GetEffectivePeerRoleId(int peerRoleId, PeerPermContext accountType)
    {
        if (peerRoleId != 0)
        {
            return peerRoleId;
        }

        return GetSystemPeerRoleId(SystemRoleOf(accountType));
    }

    // The seeded system role id for a given role; 0 when it cannot be resolved.
    private int GetSystemPeerRoleId(SystemPeerRole systemRole)
    {
        var id = this._dataProvider?.GetSystemPeerRoleId((int)systemRole) ?? 0;
        return id > 0 ? id : 0;
    }

    public int GetEffectivePeerRoleId(UserInfo user)
    {
        ArgumentNullException.ThrowIfNull(user);
        if (user.PeerRoleId == 0 && IsBotServicePeer(user))
            return 0;
        return GetEffectivePeerRoleId(user.PeerRoleId, ResolveAccountType(user));
    }

    // Bot Service peer: a peer account whose username carries the `__bot-svc-` prefix.
    public static bool IsBotServicePeer(UserInfo? user)
        => user is { IsPeer: true } && IsBotServicePeerUsername(user.Username);

    public static bool IsBotServicePeerUsername(string? username)
        => username != null && username.StartsWith(BotServicePeerUsernamePrefix, StringComparison.OrdinalIgnoreCase);

    // A system peer role is visible only if its rank is at least the caller's own.
    public bool MaySeeSystemPeerRole(int? systemRole)
        => systemRole.HasValue && systemRole.Value >= (int)SystemRoleOf(AccountType);

    public static SystemPeerRole SystemRoleOf(PeerPermContext accountType) => accountType switch
    {
        PeerPermContext.Administrator => SystemPeerRole.Admin,
        PeerPermContext.Reseller => SystemPeerRole.Reseller,
        _ => SystemPeerRole.Customer
    };

    // True for an Administrator account type whose peer role is unset or is the Administrator system role.
	public bool HasAdminSystemRole(EnterpriseServerPrincipal user)
	{
		ArgumentNullException.ThrowIfNull(user);

		if (GetAccountType(user) != PeerPermContext.Administrator || user.PeerRoleId < 0)
			return false;
		if (user.PeerRoleId == 0)
			return true;

		var systemAdminId = GetSystemPeerRoleId(SystemPeerRole.Admin);
		return systemAdminId > 0 && user.PeerRoleId == systemAdminId;
	}

	// A presence (IsPresent) perm is a bare checkbox with no "managed" mode, so any non-none
	// persisted level — including "Managed" (2), inherited to every non-read-only role — must read
	// as View; otherwise a Managed role would resolve above the checkbox binding (View) and lock it.
	// Managed's real meaning is on the settable-fields grid, not here.
	private static RoleAccessType Required(PeerPermAttribute attr, RoleAccessType accessType)
	{
		return attr.Type is PeerPermType.IsPresent && accessType is not RoleAccessType.DeniedAll
			? RoleAccessType.View
			: accessType;
	}

	// Variant of HasPeerPerm for a UserInfo the caller already holds, instead of the current principal.
    public bool HasPeerPerm(UserInfo user, PeerPerm perm, RoleAccessType accessType = RoleAccessType.View)
    {
	    ArgumentNullException.ThrowIfNull(user);
	    if (user.PeerRoleId < 0)
		    return false;
	    return HasPeerPerm(user.PeerRoleId, ResolveAccountType(user), perm, accessType, IsBotServicePeer(user));
    }

	// Account type of the current principal. Callers that hold a UserInfo should use ResolveAccountType(user).
	public PeerPermContext AccountType => GetAccountType(User);

	public static PeerPermContext AccountTypeOf(UserRole role) => role switch
	{
		UserRole.Administrator => PeerPermContext.Administrator,
		UserRole.Reseller => PeerPermContext.Reseller,
		_ => PeerPermContext.Customer
	};

	private static PeerPermContext GetAccountType(EnterpriseServerPrincipal user)
	{
		// When set, the explicit account type overrides the role-derived default below.
		if (user.AccountType is { } explicitType)
			return explicitType;

		if (user.IsPeer)
		{
			// A peer without an explicit account type defaults strictly to Customer, never to a
			// role-derived type from `IsInRole(ROLE_ADMINISTRATOR)`.
			return PeerPermContext.Customer;
		}

		if (user.IsInRole(ROLE_ADMINISTRATOR))
			return PeerPermContext.Administrator;

		return user.IsInRole(ROLE_RESELLER)
			? PeerPermContext.Reseller
			: PeerPermContext.Customer;
	}

	public PeerPermContext ResolveAccountType(UserInfo user) => AccountTypeOf(ResolveEffectiveRole(user));

	public UserRole ResolveEffectiveRole(UserInfo user)
	{
		return user.IsPeer ? LimitPeerRole(user.OwnerId, user.RoleId) : user.Role;
	}

	// A peer picks its own role within its owner: at or below the owner's role, never above.
	// The owner is loaded straight from the DB (one joined query) rather than through
	// UserController, which itself runs inside a standard-context dispatch and would recurse.
	public UserRole LimitPeerRole(int ownerId, int requestedRoleId)
	{
		// Lower numbers are stronger roles, so Math.Max keeps the weaker of the requested and
		// owner roles. Example: owner Reseller (2), requested Administrator (1) gives Reseller. An
		// id outside 1..3 counts as Customer.
		return (UserRole)Math.Max(requestedRoleId is >= 1 and <= 3 ? requestedRoleId : (int)UserRole.User,
			(int)GetOwnerRole(ownerId));
	}

	private UserRole GetOwnerRole(int ownerId)
	{
		// The global admin is answered without a query; other owners are cached per context, so
		// each owner costs at most one lookup.
		if (ownerId == AdminId)
			return UserRole.Administrator;
		if (_ownerRoles.TryGetValue(ownerId, out var cached))
			return cached;

		var role = UserRole.User;
		var dbContextFactory = this._dbContextFactory?.Value;
		if (dbContextFactory != null)
		using (var context = dbContextFactory.Create())
		{
			var roleId = context.Users.Where(u => u.UserID == ownerId)
				.Select(u => u.RoleID)
				.FirstOrDefault();
			// An unknown owner or a role id outside 1..3 stays Customer, the least privileged
			// role.
			if (roleId is >= 1 and <= 3)
				role = (UserRole)roleId;
		}
		_ownerRoles[ownerId] = role;
		return role;
	}

	public static bool IsWebDav { get; set; }

	public void Initialize(int? userId = null,UserInfo? user = null, EnterpriseServerPrincipal? principal = null, bool
	isAuthRequest = true, string? authenticationType = null)
	{
		if (userId == null && user == null && principal == null)
			throw new ArgumentNullException("userId, user or principal have to be specified");

		if (principal != null)
		{
			SetPrincipal(principal);
		}
		else if (user != null)
		{
			SetPrincipal(user, isAuthRequest, authenticationType);
		}
		else if (userId != null)
		{
			SetPrincipal(userId.Value, isAuthRequest, authenticationType);
		}
	}

	private void SetPrincipal(int userId, bool isAuthRequest = true, string? authenticationType = null)
	{
		// Both the system actor and the admin id map to the built-in AdminUser without touching
		// the database.
		if (userId is SystemActorId or AdminId)
		{
			SetPrincipal(AdminUser, isAuthRequest, authenticationType);
			return;
		}

		var user = this._dataProvider.GetUser(this._dataProvider.GetUserByIdInternally(userId));
			
		if (user == null)
			throw new Exception($"User '{userId}' can not be loaded");
			
		SetPrincipal(user, isAuthRequest, authenticationType);
	}

	private void SetPrincipal(UserInfo user, bool isAuthRequest = true, string? authenticationType = null)
	{
		var principal = GetPrincipal(user, isAuthRequest, authenticationType);
		// Failures while attaching the principal are swallowed here; callers get no signal of
		// them.
		try
		{
			SetPrincipal(principal);
		}
		catch
		{
		}
	}

	private void SetPrincipal(EnterpriseServerPrincipal principal)
	{
		// WebDAV requests keep their own HttpContext principal; only the field is replaced.
		if(!IsWebDavAuth())
		{
			// Background work can run with no HttpContext, so one is created to carry the
			// principal.
			_httpContextAccessor.HttpContext ??= new DefaultHttpContext();
			_httpContextAccessor.HttpContext.User = principal;
		}
		this._user = principal;
	}

	public EnterpriseServerPrincipal GetPrincipal(UserInfo user, bool isAuthRequest = true, string? authenticationType = null)
    {
        var role = this.ResolveEffectiveRole(user);

		// Roles nest: every account is a User, a Reseller is also a User, and an Administrator
		// holds all three, so IsInRole(ROLE_RESELLER) is true for administrators as well.
		var roleList = new List<string> { ROLE_USER };
		if (role == UserRole.Reseller || role == UserRole.Administrator)
			roleList.Add(ROLE_RESELLER);
		if (role == UserRole.Administrator)
			roleList.Add(ROLE_ADMINISTRATOR);
			
		EnterpriseServerIdentity identity;
		// An explicit authentication type wins; otherwise "password" marks an authenticated
		// request and an empty type marks one that is not.
		if (authenticationType != null)
		{
			identity = new EnterpriseServerIdentity(user.UserId.ToString(), authenticationType);
		} else if (isAuthRequest)
		{
			identity = new EnterpriseServerIdentity(user.UserId.ToString(), "password");
		}
		else
		{
			identity = new EnterpriseServerIdentity(user.UserId.ToString(), string.Empty);
		}
		var principal = new EnterpriseServerPrincipal(identity, roleList.ToArray())
		{
			UserId = user.UserId,
			OwnerId = user.OwnerId,
			IsPeer = user.IsPeer,
			PeerRoleId = user.PeerRoleId,
			AccountType = AccountTypeOf(role),
			Status = user.Status,
			IsBotServicePeer = IsBotServicePeer(user)
		};

		return principal;
	}

	public bool IsWebDavAuth()
	{
		if (IsWebDav)
		{
			return true;
		}
		if (_httpContextAccessor.HttpContext?.User == null)
		{
			return false;
		}

		var type = _httpContextAccessor.HttpContext?.User.GetType().Name;
		// Detection goes by type name alone, with no reference to the principal type.
		return type == "WspPrincipal";
	}

	public bool IsGlobalAdminAccount() => this.UserOrNull is { UserId: AdminId, IsPeer: false };

	/// <summary>
	/// Under WebDAV this returns true at once; otherwise the caller must be the global admin or one
	/// of its peers, and a peer also needs the given permission.
	/// </summary>
	public bool HasWebDavChannelAccess(PeerPerm perm, RoleAccessType accessType)
		=> IsWebDavAuth() ||
		   this.UserOrNull is { } u && IsGlobalAdminOrPeer() &&
		   (!u.IsPeer || HasPeerPerm(perm, accessType));

	public bool IsGlobalAdminOrPeer() => this.UserOrNull is { } u && (u.UserId == AdminId || u is { IsPeer: true, OwnerId: AdminId });

	public const string AccountAccessDeniedMessage = "Access to the account is denied.";
	public const string NotificationGroupAccessDeniedMessage = "Access to the notification group is denied.";
	public const string DeviceAccessDeniedMessage = "Access to the device is denied.";
	public const string SettingsAccessDeniedMessage = "Access to the settings is denied.";
	public const string ProfileAccessDeniedMessage = "Access to the profile is denied.";
	public const string SignatureAccessDeniedMessage = "Access to the signature is denied.";
	public const string PamRequestAccessDeniedMessage = "Access to the request is denied.";
	public const string FolderAccessDeniedMessage = "Access to the folder is denied.";
	public const string ProductAccessDeniedMessage = "Access to the product is denied.";
	public const string IntuneAppAccessDeniedMessage = "Access to the application is denied.";
	public const string ProductCategoryAccessDeniedMessage = "Access to the product category is denied.";
	public const string EcommerceAccessDeniedMessage = "Access to the subscription is denied.";
	public const string PasswordAccessDeniedMessage = "Access to the password is denied.";
	public const string CommentAccessDeniedMessage = "Access to the comment is denied.";

	public bool CheckAccount(ResultObject res, DemandAccount demand)
	{
		// Active is always added, so a cancelled, pending or suspended account is refused whatever
		// the caller demanded.
		var result = CheckAccount(demand | DemandAccount.Active);

		if (result < 0)
		{
			res.ErrorCodes.Add(BusinessErrorCodes.GetName(result));
			return false;
		}

		return true;
	}

	public int CheckAccount(DemandAccount demand)
	{
		// check for active
		if ((demand & DemandAccount.Active) == DemandAccount.Active)
		{
			if (User.Status == UserStatus.Cancelled)
				return -103;

			if (User.Status == UserStatus.Pending)
				return -104;

			if (User.Status == UserStatus.Suspended)
				return -105;
		}

		// is admin?
		if ((demand & DemandAccount.IsAdmin) == DemandAccount.IsAdmin)
		{
			if (!User.IsInRole(ROLE_ADMINISTRATOR))
				return -107;
		}

		// is reseller?
		if ((demand & DemandAccount.IsReseller) == DemandAccount.IsReseller)
		{
			if (!User.IsInRole(ROLE_RESELLER))
				return -112;
		}

		return 0;
	}

	public bool CheckPackage(ResultObject res, int packageId, DemandPackage demand)
	{
		var result = CheckPackage(packageId, demand | DemandPackage.IsActive);

		if (result < 0)
		{
			res.ErrorCodes.Add(BusinessErrorCodes.GetName(result));
			return false;
		}

		return true;
	}

	public int CheckPackage(int packageId, DemandPackage demand)
	{
		// A package id of 0 skips the access check and goes straight to the lookup.
		if (packageId > 0 && !_dataProvider.GetUserPackageAccess(User.UserId, packageId))
			return -300;
		var package = ObjectUtils.FillObjectFromDataReader<PackageInfo>(_dataProvider.GetPackage(User.UserId, packageId));

		if (package == null)
			return -300;

		return CheckPackage(package, demand);
	}

	public int CheckPackage(PackageInfo package, DemandPackage demand)
	{
		// check for active
		if ((demand & DemandPackage.IsActive) == DemandPackage.IsActive)
		{
			// cancelled
			if (package.StatusId == 3)
				return -304;

			// suspended
			if (package.StatusId == 2)
				return -303;
		}

		return 0;
	}

	public void CheckAccess()
	{
		int checkResult = CheckAccount(DemandAccount.Active);
		if (checkResult < 0)
		{
			throw new Exception($"Error code: {checkResult}");
		}
	}

	public void CheckAccess(int itemId)
	{
		CheckAccess();

		if (CheckAdminAccessToElement(itemId))
			return;

		// Grants are cached per user and item for the life of this context; a revoked grant is
		// still honoured until a new context is created.
		if (_grantedItems.ContainsKey((User.UserId, itemId)))
			return;

		var ds = _dataProvider.GetServiceItem(User.UserId, itemId);

		// The error text names an organisation, but any service item id is looked up here.
		if (ds.Tables[0].Rows.Count == 0)
			throw new Exception($"Organization {itemId} is not found.");

		int packageId = (int)ds.Tables[0].Rows[0]["PackageID"];

		if (!_dataProvider.GetUserPackageAccess(User.UserId, packageId))
			throw new Exception($"User Id {User.UserId} ({User.EffectiveUserId}) does not have an access to the package {packageId} (org {ds.Tables[0].Rows[0]["ItemName"]})");

		// Only successes are cached; a denial is checked again on every call.
		_grantedItems[(User.UserId, itemId)] = true;
	}

	// Bool variant of CheckAccess(itemId) for batching responses across many items.
	public bool HasAccessToOrganization(int itemId)
	{
		// Account-level gate mirrors CheckAccess: non-Active callers are refused.
		return CheckAccount(DemandAccount.Active) >= 0
			&& (User.IsInRole(ROLE_ADMINISTRATOR) || (itemId != 0 && IsItemGranted(itemId)));
	}

	public async Task<bool> HasAccessToNotificationGroups(int[] groupIds)
	{
		// An empty array passes without any lookup.
		if (User.IsInRole(ROLE_ADMINISTRATOR) || groupIds.Length == 0)
			return true;

		var owners = await _userController.Value.GetNotificationGroupOwners(groupIds);
		// Duplicates are removed first; a group with no known owner denies the whole batch.
		return groupIds.Distinct().All(id => owners.TryGetValue(id, out var owner) && HasAccessToUserId(owner));
	}

	/// <summary>
	/// Determines whether the current user has access to an Exchange account
	/// by checking the organisation (ItemID) the account belongs to.
	/// </summary>
	public bool HasAccessToExchangeAccount(int accountId)
	{
		if (User.IsInRole(ROLE_ADMINISTRATOR))
			return true;

		var itemId = _dataProvider.TryGetItemIdByAccountId(accountId);
		// A null or non-positive item id, meaning no organisation found, denies access.
		return itemId is > 0 && HasAccessToOrganization(itemId.Value);
	}

	/// <summary>
	/// Permission-free ownership check: does <paramref name="accountId"/> belong
	/// to <paramref name="itemId"/> (null org never belongs to anything)?
	/// </summary>
	public bool AccountBelongsToOrganization(int accountId, int itemId)
		=> itemId != 0 && _dataProvider.TryGetItemIdByAccountId(accountId) == itemId;

	/// <summary>
	/// Ensures the current user is allowed to access an Exchange account,
	/// throws <see cref="UnauthorizedAccessException"/> otherwise.
	/// </summary>
	public void CheckAccessToExchangeAccount(int accountId)
	{
		if (!HasAccessToExchangeAccount(accountId))
			throw new UnauthorizedAccessException(AccountAccessDeniedMessage);
	}

	/// <summary>
	/// Caching per-request predicate: returns whether the current user may see a
	/// given org item, without repeating the check for the same item.
	/// </summary>
	public Func<int, bool> CreateOrgAccessFilter()
	{
		// The cache lives in the returned closure; a single filter must not be shared across
		// threads or callers.
		var answers = new Dictionary<int, bool>();
		return itemId =>
		{
			if (!answers.TryGetValue(itemId, out var ok))
			{
				ok = HasAccessToOrganization(itemId);
				answers[itemId] = ok;
			}
			return ok;
		};
	}

	// Non-throwing item check through the item's package; granted items are cached per user.
	private bool IsItemGranted(int itemId)
	{
		var key = (User.UserId, itemId);
		if (_grantedItems.ContainsKey(key))
			return true;

		var ds = _dataProvider.GetServiceItem(User.UserId, itemId);
		if (ds.Tables[0].Rows.Count == 0)
			return false;

		if (!_dataProvider.GetUserPackageAccess(User.UserId, (int)ds.Tables[0].Rows[0]["PackageID"]))
			return false;

		_grantedItems[key] = true;
		return true;
	}

	public void CheckUserSettingsWrite(string settingsName, int targetUserId, bool selfServiceOnly)
	{
		if (string.IsNullOrWhiteSpace(settingsName))
			throw new UnauthorizedAccessException(SettingsAccessDeniedMessage);

		var actor = User;
		// A non-peer administrator writes any settings.
		if (actor.IsInRole(ROLE_ADMINISTRATOR) && !actor.IsPeer)
			return;

		var required = UserSettingsWriteRules.RequiredPermission(settingsName);
		// A setting that names a permission needs Managed level on it, whoever the target is.
		if (required is not null && !HasPeerPerm(required.Value, RoleAccessType.Edit))
			throw new UnauthorizedAccessException(SettingsAccessDeniedMessage);

		// In self-service mode, settings without a required permission must be self-service settings.
		bool isSelf = actor.UserId == targetUserId || (actor.IsPeer && actor.OwnerId == targetUserId);
		if (selfServiceOnly && isSelf && required is null && !UserSettingsWriteRules.IsSelfService(settingsName))
			throw new UnauthorizedAccessException(SettingsAccessDeniedMessage);
	}

	public void CheckTemplateBelongsToOrganization(int? templateItemId, int orgItemId)
	{
		// A null template belongs to no organisation and is accepted.
		if (templateItemId.HasValue && templateItemId != orgItemId && !IsAdministrator)
			throw new UnauthorizedAccessException(SettingsAccessDeniedMessage);
	}

	// Shared org-ownership check for org-scoped row mutations (device auto-rule, route template/folder):
	// an unowned row (NULL org) is admin-only.
	public void CheckOwnedRowAccess(int? itemId, string deniedMessage)
	{
		CheckAccess();
		if (User.IsInRole(ROLE_ADMINISTRATOR))
			return;

		// A null or zero organisation is refused for non-administrators.
		if (itemId is not > 0 || !IsItemGranted(itemId.Value))
			throw new UnauthorizedAccessException(deniedMessage);
	}

	public void CheckEmailSignatureBelongsToOrganization(int? signatureId, int itemId)
	{
		// No signature, or a non-positive id, means nothing to check.
		if (signatureId is not > 0 || IsAdministrator)
			return;

		using var ctx = _dbContextFactory.Value.Create();
		if (!ctx.EmailSignatures.Any(s => s.ID == signatureId.Value && s.ItemID == itemId))
			throw new UnauthorizedAccessException(SignatureAccessDeniedMessage);
	}

	public void CheckEmailSignatureBelongsToAccountOrganization(int? signatureId, int accountId)
	{
		if (signatureId is not > 0)
			return;

		CheckEmailSignatureBelongsToOrganization(signatureId,
			_dataProvider.TryGetItemIdByAccountId(accountId) ?? 0);
	}

	/// <summary>
	/// Permission-free ownership check: throws unless the account belongs to the organisation.
	/// </summary>
	public void CheckAccountBelongsToOrganization(int accountId, int itemId)
	{
		if (!AccountBelongsToOrganization(accountId, itemId))
			throw new UnauthorizedAccessException(AccountAccessDeniedMessage);
	}

	public void CheckDeviceAccess(int deviceId)
	{
		CheckAccess();

		if (User.IsInRole(ROLE_ADMINISTRATOR))
			return;

		using var ctx = _dbContextFactory.Value.Create();
		// Devices without an organisation map to 0, which Granted refuses.
		var itemIds = ctx.Device.Where(d => d.ID == deviceId).Select(d => d.ItemID ?? 0).ToList();
		RequireDeviceOrganizations(itemIds, allOrganizations: false);
	}

	// GUID-keyed variants.
	public void CheckDeviceAccess(Guid deviceGuid)
	{
		CheckDeviceGuidAccess(deviceGuid, allOrganizations: false);
	}

	// Every organisation the device is registered in must be accessible.
	public void CheckDeviceAccessAllOrganizations(Guid deviceGuid)
	{
		CheckDeviceGuidAccess(deviceGuid, allOrganizations: true);
	}

	// Without an organisation, all of the device's organisations must be accessible; otherwise only the given one.
	public void CheckDeviceMutationAccess(Guid deviceGuid, int? orgItemId)
	{
		if (orgItemId is not > 0)
		{
			CheckDeviceGuidAccess(deviceGuid, allOrganizations: true);
			return;
		}

		CheckAccess();
		if (User.IsInRole(ROLE_ADMINISTRATOR))
			return;

		using var ctx = _dbContextFactory.Value.Create();
		// The device qualifies when any of its registration rows belongs to the granted org.
		if (!ctx.Device.Any(d => d.Guid == deviceGuid && d.ItemID == orgItemId.Value) || !IsItemGranted(orgItemId.Value))
			throw new UnauthorizedAccessException(DeviceAccessDeniedMessage);
	}

	/// <summary>
	/// Ensures the current user may access devices of the given organisation:
	/// administrators always, others only for a granted, non-null organisation.
	/// </summary>
	public void CheckDeviceOrganizationAccess(int itemId)
	{
		CheckAccess();

		if (User.IsInRole(ROLE_ADMINISTRATOR))
			return;

		if (itemId == 0 || !IsItemGranted(itemId))
			throw new UnauthorizedAccessException(DeviceAccessDeniedMessage);
	}

	private void CheckDeviceGuidAccess(Guid deviceGuid, bool allOrganizations)
	{
		CheckAccess();

		if (User.IsInRole(ROLE_ADMINISTRATOR))
			return;

		using var ctx = _dbContextFactory.Value.Create();
		// All matching enrollment rows identify this device: the device qualifies only if all or any of its rows belong to orgs the caller can access.
		var itemIds = ctx.Device.Where(d => d.Guid == deviceGuid).Select(d => d.ItemID ?? 0).Distinct().ToList();
		RequireDeviceOrganizations(itemIds, allOrganizations);
	}

	private void RequireDeviceOrganizations(IReadOnlyCollection<int> itemIds, bool allOrganizations)
	{
		bool Granted(int itemId) => itemId != 0 && IsItemGranted(itemId);
		// An empty list is always refused, even in all-organisations mode where All() alone would
		// pass.
		bool accessible = itemIds.Count > 0 && (allOrganizations
			? itemIds.All(Granted)
			: itemIds.Any(Granted));
		if (!accessible)
			throw new UnauthorizedAccessException(DeviceAccessDeniedMessage);
	}

	public void CheckAccessToPackage(int packageId)
	{
		CheckAccess();
						
		if (CheckAdminAccessToElement(packageId))
			return;

		if (!_dataProvider.GetUserPackageAccess(User.UserId, packageId))
			throw new Exception($"User Id {User.UserId} ({User.EffectiveUserId}) does not have an access to the package {packageId}");
	}

	public bool HasAccessToDomain(int domainId)
	{
		if (User.IsInRole(ROLE_ADMINISTRATOR))
			return true;

		using var ctx = _dbContextFactory.Value.Create();
		var packageId = ctx.Domains
			.Where(d => d.DomainID == domainId)
			.Select(d => d.PackageID)
			.FirstOrDefault();
		// FirstOrDefault returns 0 for an unknown domain, which denies.
		return packageId > 0 && HasAccessToPackage(packageId);
	}

	public bool HasAccessToServiceThroughPackage(int serviceId)
	{
		if (User.IsInRole(ROLE_ADMINISTRATOR))
			return true;

		int[] packageIds;
		using (var ctx = _dbContextFactory.Value.Create())
		{
			packageIds = ctx.PackageServicesView
				.Where(p => p.ServiceID == serviceId)
				.Select(p => p.PackageID)
				.Distinct()
				.ToArray();
		}

		// One accessible package among those using the service is enough.
		return packageIds.Any(HasAccessToPackage);
	}

	// Bool variant of CheckAccessToPackage() for batching responses across many packages.
	public bool HasAccessToPackage(int packageId)
	{
		// Every failure, database errors included, becomes false.
		try
		{
			CheckAccessToPackage(packageId);
			return true;
		}
		catch
		{
			return false;
		}
	}

	public bool IsPeerRolesHiddenForResellers() => this._userController.Value.IsPeerRolesHiddenForResellers();

	/// <summary>
	/// Checks if user has access to user id.
	/// </summary>
	/// <param name="userId"></param>
	/// <exception cref="UnauthorizedAccessException"></exception>
	public void CheckAccessToUserId(int userId)
	{
		CheckAccess();

		if (CheckAdminAccessToElement(userId))
			return;

		// The data provider decides reachability; an empty reader means no access.
		using var dr = _dataProvider.GetUserById(User.UserId, userId);
		if (!dr.Read())
			throw new Exception($"User Id {User.UserId} ({User.EffectiveUserId}) does not have an access to the user {userId}");
	}

	/// <summary>
	/// True when the user id is the caller's effective user or one of its parents.
	/// </summary>
	public bool IsCallerOrOwnerOfCaller(int userId)
	{
		if (userId <= 0)
			return false;

		int effective = User.EffectiveUserId;
		// The check runs against the effective user, which may differ from UserId for peers.
		return userId == effective
			|| _userController.Value.GetUserAllParentsInternal(effective).Any(u => u.UserId == userId);
	}

	// Bool variant of CheckAccessToUserId().
	public bool HasAccessToUserId(int userId)
	{
		try
		{
			CheckAccessToUserId(userId);
			return true;
		}
		catch
		{
			return false;
		}
	}

	public void CheckAccessToServer(int serverId)
	{
		CheckAccess();

		if (CheckAdminAccessToElement(serverId))
			return;

		if (!HasServiceOnServer(User.UserId, serverId))
			throw new Exception($"User Id {User.UserId} ({User.EffectiveUserId}) does not have an access to the server {serverId}");
	}

	public bool HasAccessToServer(int serverId)
	{
		try
		{
			CheckAccessToServer(serverId);
			return true;
		}
		catch
		{
			return false;
		}
	}

	// A server is accessible when it hosts a service item in one of the actor's packages.
	private bool HasServiceOnServer(int actorId, int serverId)
	{
		using var ctx = this._dbContextFactory.Value.Create();
		// The interpolated values are passed as parameters to FromSqlRaw. Items without a package
		// are left out.
		return ctx.ServiceItems.FromSqlRaw(@"SELECT SI.* FROM ServiceItems SI
INNER JOIN Services SRV ON SI.ServiceID = SRV.ServiceID
WHERE SRV.ServerID = {0}
  AND SI.PackageID IS NOT NULL
  AND dbo.CheckActorPackageRights({1}, SI.PackageID) = 1", serverId, actorId).Any();
	}

	public bool HasPackageOnService(int serviceId)
	{
		if (User.IsInRole(ROLE_ADMINISTRATOR))
			return true;

		using var ctx = this._dbContextFactory.Value.Create();
		// The interpolated string becomes a parameterised query. EXISTS is cast to bit so the
		// query returns one boolean row.
		return ctx.Database.SqlQuery<bool>($@"SELECT CAST(CASE WHEN EXISTS (
    SELECT 1 FROM PackageServicesView
    WHERE ServiceID = {serviceId} AND dbo.CheckActorPackageRights({User.UserId}, PackageID) = 1)
THEN 1 ELSE 0 END AS bit) AS Value").AsEnumerable().First();
	}

	public void CheckAccessToHostingPlan(int planId)
	{
		CheckAccess();

		if (CheckAdminAccessToElement(planId))
			return;

		if (!IsHostingPlanVisibleToActor(User.UserId, planId))
			throw new Exception($"User Id {User.UserId} ({User.EffectiveUserId}) does not have an access to the hosting plan {planId}");
	}

	public bool HasAccessToHostingPlan(int planId)
	{
		try
		{
			CheckAccessToHostingPlan(planId);
			return true;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Checks access for user id and returns user info.
	/// </summary>
	public UserInfo GetUserById(int userId)
	{
		CheckAccess();

		UserInfo? user = ObjectUtils.FillObjectFromDataReader<UserInfo>(this._dataProvider.GetUserById(User.UserId, userId));

		return user ?? throw new Exception($"User Id {User.UserId} ({User.EffectiveUserId}) does not have an access to the user {userId}");
	}

	/// <summary>
	/// Checks if user has admin access.
	/// </summary>
	/// <exception cref="Exception"></exception>
	public void CheckAccessAdmin()
	{
		CheckAccess();

		if (!User.IsInRole(ROLE_ADMINISTRATOR))
			throw new Exception($"User Id {User.UserId} ({User.EffectiveUserId}) does not have admin permissions");
	}

	/// <summary>
	/// Gate for fleet-wide device enumerations: administrators and resellers only.
	/// </summary>
	public void CheckAccessFleetWide()
	{
		CheckAccess();

		if (User.IsInRole(ROLE_ADMINISTRATOR) || User.IsInRole(ROLE_RESELLER))
			return;

		throw new Exception($"User Id {User.UserId} ({User.EffectiveUserId}) does not have permission to browse the fleet-wide device list.");
	}

	public bool IsAdministrator => User.IsInRole(ROLE_ADMINISTRATOR);

	private bool CheckAdminAccessToElement(int elementId)
	{
		if (User.IsInRole(ROLE_ADMINISTRATOR))
			return true;

		// Id 0 is used to mean "all elements", so it is only open to administrators and throws for
		// anyone else.
		if (elementId == 0)
			throw new InvalidOperationException($"User {User.UserId} ({User.EffectiveUserId}) must have administrator privileges to view all elements.");

		return false;
	}

	/// <summary>
	/// Runs the delegate with the effective identity of a different user.
	///
	/// This restores the default User after execution.
	/// </summary>
	public void ExecuteBehalf(int userid, Action act)
	{
		ExecuteBehalf<object?>(
			userid,
			() =>
			{
				act();
				return null;
			}
		);
	}

	/// <summary>
	/// Runs the delegate with the effective identity of a different user.
	///
	/// This restores the default User after execution.
	/// </summary>
	public T ExecuteBehalf<T>(int userid, Func<T> act)
	{
		// The previous principal is captured first so the finally block can restore it; when it
		// was null, SetPrincipal(null) leaves no user set afterwards.
		var principal = UserOrNull;
		// When the target is already the current user, the principal is neither swapped nor
		// restored, so nested calls for the same user stay cheap.
		bool skip = principal?.UserId == userid;
		if (!skip)
		{
			SetPrincipal(userid);
		}
		try
		{
			return act();
		}
		finally
		{
			if (!skip)
			{
				SetPrincipal(principal);
			}
		}
	}

	public bool CheckAccessToUserDoc(LinkedItemType linkedItemType, int linkedItemId, Func<Defer<IDbContextFactory>,  LinkedItemType, int, (int OwnerUserId, bool IsPrivate)> fetchUserIdAndIsPrivate)
	{
		var (userId, isPrivate) = fetchUserIdAndIsPrivate(this._dbContextFactory, linkedItemType, linkedItemId);
		// A document whose owner is 0 is not checked and is treated as accessible.
		if (userId != 0)
		{
			if (isPrivate)
			{
				// knowledge base articles use its own LinkedItemType (KnowledgeBaseArticle) for separate tenant's article, whereas DocumentAuthorizer table still expects Customer type for knowledge base documents
				LinkedItemType docAuthorizerType = linkedItemType == LinkedItemType.KnowledgeBaseArticle ? LinkedItemType.Customer : linkedItemType;
				return IsDocAuthorizerOrHasOpenAccess(userId, docAuthorizerType, linkedItemId);
			}

			// A public document only needs access to its owner.
			CheckAccessToUserId(userId);
		}

		return true;
	}

	public bool CheckAuthorizerAccessToUserDoc(LinkedItemType linkedItemType, int linkedItemId, Func<Defer<IDbContextFactory>, LinkedItemType, int, (int OwnerUserId, bool IsPrivate)> fetchUserIdAndIsPrivate)
	{
		var (userId, isPrivate) = fetchUserIdAndIsPrivate(this._dbContextFactory, linkedItemType, linkedItemId);
		// A zero owner means the document does not exist here.
		if (userId == 0)
			throw new ArgumentException($"Document with id {linkedItemId} does not exist for type {linkedItemType}.");

		return IsDocAuthorizer(userId);
	}

	public bool TryIsDocAuthorizer(int userId) => HasAccessToUserId(userId) && IsDocAuthorizer(userId);

    public bool IsDocAuthorizer(int userId)
    {
        CheckAccessToUserId(userId);
        if (User.IsInRole(ROLE_ADMINISTRATOR) && !User.IsPeer)
        {
            return true;
        }

        if (User.IsInRole(ROLE_RESELLER) && !User.IsPeer)
        {
            return true;
        }

        // Non-peer administrators and resellers are authorisers outright; a peer needs an explicit
        // authoriser grant.
        return User.IsPeer && _documentsController.Value.IsDocumentationAuthorizer(User.UserId, userId, out _, out _);
    }

	public bool IsDocAuthorizerOrHasOpenAccess(int userId, LinkedItemType linkedItemType, int linkedItemId)
	{
		CheckAccessToUserId(userId);

        // Non-peers, and peers who are authorisers, see private documents of any user they can
        // reach.
        if (!User.IsPeer || _documentsController.Value.IsDocumentationAuthorizer(User.UserId, userId, out _, out var mainUserSettings))
        {
            return true;
        }

        using var ctx = this._dbContextFactory.Value.Create();
		var access = ctx.AccessItems
			.Where(a => a.LinkedItemId == linkedItemId
						&& a.LinkedItemType == (int)linkedItemType
						&& a.AccessUserId == User.UserId
						&& a.AccessStatus == (int)AccessStatus.Open)
			.ToArray();
		foreach (var item in access)
		{
			// An explicit window set on the grant takes priority over the default period; -1 means
			// no expiry.
			if (item.SettedAccessAvailable != null && item.ViewAvaialbleHours is { } viewAvailableHours)
			{
				// Example: granted 10 hours ago with 8 available hours gives 10 > 8, so this grant
				// has expired.
				if (viewAvailableHours == -1 || !((this._clock.Value.GetCurrentInstant().ToDateTimeUtc() - item.SettedAccessAvailable.Value).TotalHours > viewAvailableHours))
				{
					return true;
				}
				continue;
			}

			// An approved grant that was never updated has no start time and never expires.
			if (item.UpdatedDate == null || !((this._clock.Value.GetCurrentInstant().ToDateTimeUtc() - item.UpdatedDate.Value).TotalHours >
				  Hours(GetDefaultAccessPeriod(mainUserSettings), item.UpdatedDate.Value)))
			{
				return true;
			}
		}

		return false;
	}

	private static DocAccessPeriodEnum GetDefaultAccessPeriod(UserSettings mainUserSettings)
	{
		// A missing or unparsable setting falls back to one hour.
		if (Enum.TryParse(mainUserSettings[UserSettings.DOCUMENTATION_AUTHORIZER_AVAILABLE_HOURS], out DocAccessPeriodEnum period))
		{
			return period;
		}
		return DocAccessPeriodEnum.Hours1;
	}

	private static int Hours(DocAccessPeriodEnum period, DateTime startDate)
	{
		// Other periods hold their length in hours as the enum value; Month uses the calendar
		// month that follows the start, e.g. 744 hours from January 1, 672 from February 1 in a
		// non-leap year.
		return period == DocAccessPeriodEnum.Month
			? (int)(startDate.AddMonths(1) - startDate).TotalHours
			: (int)period;
	}

	public enum ProductReadAccess
	{
		None,
		Provider,
		Owner,
		// The level esEcommerce keeps a product's cost at: the caller reaches the plan's owner.
		CostAndAvailablePrice = Owner
	}

	public Dictionary<int, ProductReadAccess> GetProductReadAccess(IEnumerable<int> planIds)
	{
		var ids = planIds.Distinct().ToList();
		// Every requested id starts at None, so the result always holds each distinct input id.
		var result = ids.ToDictionary(id => id, _ => ProductReadAccess.None);
		if (ids.Count == 0)
			return result;

		if (CheckAccount(DemandAccount.Active) < 0)
			return result;

		if (IsAdministrator)
			return ids.ToDictionary(id => id, _ => ProductReadAccess.Owner);

		Dictionary<int, int?> ownerByPlan;
		using (var ctx = _dbContextFactory.Value.Create())
			ownerByPlan = ctx.HostingPlans.Where(p => ids.Contains(p.PlanID))
				.Select(p => new { p.PlanID, p.UserID }).ToList().ToDictionary(p => p.PlanID, p => p.UserID);

		var accessByOwner = new Dictionary<int, ProductReadAccess>();
		foreach (var id in ids)
		{
			// Plans that are missing or have no owner stay None.
			if (!ownerByPlan.TryGetValue(id, out var owner) || owner is not > 0)
				continue;

			// The owner answer is cached, since many plans often share one owner.
			if (!accessByOwner.TryGetValue(owner.Value, out var access))
			{
				// Access to the owner gives Owner; being the owner or a parent of the caller gives
				// Provider.
				access = HasAccessToUserId(owner.Value) ? ProductReadAccess.Owner
					: IsCallerOrOwnerOfCaller(owner.Value) ? ProductReadAccess.Provider
					: ProductReadAccess.None;
				accessByOwner[owner.Value] = access;
			}
			// A non-owner may still read the plan when the hosting plan itself is visible to the caller.
			if (access == ProductReadAccess.None && HasAccessToHostingPlan(id))
				access = ProductReadAccess.Provider;
			result[id] = access;
		}
		return result;
	}

	public bool CanReadProductCategory(int ownerUserId)
	{
		return CheckAccount(DemandAccount.Active) >= 0
			&& (IsAdministrator || HasAccessToUserId(ownerUserId) || IsCallerOrOwnerOfCaller(ownerUserId));
	}

	public ProductReadAccess GetProductReadAccess(int planId) => GetProductReadAccess((IEnumerable<int>)[planId])[planId];

	/// <summary>
	/// The flag test means Administrator or Reseller account types qualify, peers included when
	/// their explicit type is one of these.
	/// </summary>
	private bool CanChangeCatalogue() => CheckAccount(DemandAccount.Active) >= 0 && (AccountType & (PeerPermContext.Administrator | PeerPermContext.Reseller)) != 0;

	public void CheckProductWriteAccess(int planId)
	{
		// Writing needs both a catalogue-changing account type and Owner-level read access.
		if (!CanChangeCatalogue() || GetProductReadAccess(planId) != ProductReadAccess.Owner)
			throw new UnauthorizedAccessException(ProductAccessDeniedMessage);
	}

	public void CheckHostingPlanOwnerAccess(int ownerUserId)
	{
		if (IsAdministrator) return;
		if (ownerUserId <= 0 || !HasAccessToUserId(ownerUserId))
			throw new UnauthorizedAccessException(ProductAccessDeniedMessage);
	}

	public void CheckHostingPlanPackageAccess(int packageId)
	{
		// A package id of 0 or below needs no check.
		if (packageId <= 0 || IsAdministrator) return;
		if (!HasAccessToPackage(packageId))
			throw new UnauthorizedAccessException(ProductAccessDeniedMessage);
	}

	/// <summary>
	/// Gate for binding a Product to an object: any read access is enough,
	/// while an administrator may bind anything.
	/// </summary>
	public void CheckHostingPlanAssignable(int? planId)
	{
		if (planId is not > 0 || IsAdministrator)
			return;
		if (GetProductReadAccess(planId.Value) == ProductReadAccess.None)
			throw new UnauthorizedAccessException(ProductAccessDeniedMessage);
	}

	public void CheckAccessToEcSubscription(int userId, int subscriptionId)
	{
		// Non-positive ids are refused before any query.
		if (userId <= 0 || subscriptionId <= 0 || !HasAccessToUserId(userId))
			throw new UnauthorizedAccessException(EcommerceAccessDeniedMessage);

		using var ctx = _dbContextFactory.Value.Create();
		// The subscription must belong to that exact user, not just any user the caller can reach.
		if (!ctx.EcSubscriptions.Any(s => s.Id == subscriptionId && s.UserId == userId))
			throw new UnauthorizedAccessException(EcommerceAccessDeniedMessage);
	}

	public (int UserId, int SubscriptionId)? GetBillingAddressOwner(int addressId)
	{
		using var ctx = _dbContextFactory.Value.Create();
		var a = ctx.EcSubscriptionBillingAddresses.Where(a => a.Id == addressId).Select(a => new { a.UserId, a.SubscriptionId }).FirstOrDefault();
		return a == null ? null : (a.UserId, a.SubscriptionId);
	}

	public void CheckAccessToConnectWiseInvoice(string? invoiceId)
	{
		if (IsAdministrator)
			return;
			
		var digits = (invoiceId ?? string.Empty).Trim();
		// Lookups use the "CW"-prefixed key; the prefix is added when it is absent and kept in its
		// given case when present.
		var key = digits.StartsWith("CW", StringComparison.OrdinalIgnoreCase) ? digits : "CW" + digits;
		
		int[] ownerIds;
		using (var ctx = _dbContextFactory.Value.Create())
		{
			// A blank id matches nothing and is refused below.
			ownerIds = digits.Length == 0
				? []
				: ctx.EcTransactions.Where(t => t.TransactionId == key).Select(t => t.UserId).Distinct().ToArray();
		}
		
		// Every user owning the transaction must be reachable; one unreachable owner denies the
		// whole call.
		if (ownerIds.Length == 0 || !ownerIds.All(HasAccessToUserId))
			throw new UnauthorizedAccessException(EcommerceAccessDeniedMessage);
	}

	// Every password must exist and pass the owner-document check; otherwise access is denied.
	public void CheckAccessToPasswords(IEnumerable<int> passwordIds)
	{
		var ids = (passwordIds ?? Enumerable.Empty<int>()).Distinct().ToList();
		// An empty or null list is refused rather than passing trivially.
		if (ids.Count == 0)
			throw new UnauthorizedAccessException(PasswordAccessDeniedMessage);
			
		foreach (var id in ids)
		{
			(int OwnerUserId, bool IsPrivate) stored;
			using (var ctx = _dbContextFactory.Value.Create())
			{
				stored = ctx.Passwords.Where(p => p.ID == id)
					.Select(p => new { p.UserId, p.IsPrivate })
					.FirstOrDefault() is { } row
					? (row.UserId, row.IsPrivate)
					: (0, false);
			}
			bool allowed;
			try
			{
				// A missing password (owner 0) is denied; any exception in the check is treated as
				// denial.
				allowed = stored.OwnerUserId != 0 && CheckAccessToUserDoc(LinkedItemType.Password, id, (_, _, _) => stored);
			}
			catch (Exception)
			{
				allowed = false;
			}
			if (!allowed)
				throw new UnauthorizedAccessException(PasswordAccessDeniedMessage);
		}
	}

	// Only package comments are reachable, and only with access to that package.
	public void CheckAccessToComment(int commentId)
	{
		if (IsAdministrator) return;

		string? itemType;
		int itemId;
		using (var ctx = _dbContextFactory.Value.Create())
		{
			var row = ctx.Comments.Where(c => c.CommentID == commentId).Select(c => new { c.ItemTypeID, c.ItemID }).FirstOrDefault();
			itemType = row?.ItemTypeID;
			itemId = row?.ItemID ?? 0;
		}
		// Comments on anything other than a package are refused for non-administrators; a missing
		// comment has no type and is refused too.
		if (!string.Equals(itemType, "PACKAGE", StringComparison.OrdinalIgnoreCase)
		    || !HasAccessToPackage(itemId))
			throw new UnauthorizedAccessException(CommentAccessDeniedMessage);
	}

	/// <summary>
	/// Authz gate for product-category mutation (insert/update/delete): a shared category
	/// (<c>ownerUserId == null</c>) requires an administrator; an owned category requires access to its owner.
	/// </summary>
	public void CheckProductCategoryWriteAccess(int? ownerUserId)
	{
		// A shared category, with no positive owner, is writable only by an administrator.
		if (!CanChangeCatalogue() || (!IsAdministrator &&
			((ownerUserId is not > 0) || !HasAccessToUserId(ownerUserId.Value))))
			throw new UnauthorizedAccessException(ProductCategoryAccessDeniedMessage);
	}

	// A plan is visible when the actor has rights to its owner, or to at least one Package on it.
	private bool IsHostingPlanVisibleToActor(int actorId, int planId)
	{
		using var ctx = this._dbContextFactory.Value.Create();
		// Plan and actor ids go in as parameters; the actor id is passed twice, once for each
		// rights check.
		return ctx.HostingPlans.FromSqlRaw(@"SELECT HP.* FROM HostingPlans HP
WHERE HP.PlanID = {0}
  AND (
        (HP.UserID IS NOT NULL AND dbo.CheckActorUserRights({1}, HP.UserID) = 1)
        OR EXISTS (SELECT 1 FROM Packages P
                   WHERE P.PlanID = HP.PlanID
                     AND dbo.CheckActorPackageRights({2}, P.PackageID) = 1)
      )", planId, actorId, actorId).Any();
	}
}
