/*
 * Applies a set of role requirements to one user account, either granting them or revoking them,
 * and collects per-change outcomes in a UserRoleApplyResult. ApplyAsync first drops changes the
 * acting user may not make, then runs each remaining change one at a time. RDS collections, Intune
 * apps and mailbox delegates are the exception: each of these kinds is merged into the user's
 * current set and written in one call. Grants and revokes dispatch on the requirement kind to
 * organization, Exchange, Microsoft 365, SharePoint and cloud-folder controllers, or write account
 * columns in the database directly. Permission answers are cached per writer until a different
 * check is installed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.SharePointOnline;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.RemoteDesktopServices;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// Grants or revokes a user's role requirements. A change the acting user lacks
	// the permission for is skipped and reported as failed (with a warning).
	internal sealed partial class UserRoleWriter
	{
		private readonly IDbContextFactory _dbContextFactory;
		private readonly ITaskManager _taskManager;
		private readonly SecurityContext _securityContext;
		/// <summary>
		/// Each controller is read through Value at the point of use and never stored elsewhere, so
		/// the writer holds only these Defer wrappers.
		/// </summary>
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IExchangeServerController> _exchangeServerController;
		private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
		private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
		private readonly Defer<IOffice365LicensesController> _office365LicensesController;
		private readonly Defer<IRemoteDesktopServicesController> _remoteDesktopServicesController;
		private readonly Defer<ICynedexCloudFoldersController> _cloudFoldersController;
		private readonly Defer<ISharePointOnlineController> _sharePointOnlineController;
		/// <summary>
		/// Looks up groups, lists and folders by the requirement's Target; a null lookup becomes an
		/// InvalidOperationException in the grant and revoke paths.
		/// </summary>
		private readonly UserRoleDirectoryReads _reads;
		private readonly UserRoleDescriber _describer;

		public UserRoleWriter(
			IDbContextFactory dbContextFactory, ITaskManager taskManager, SecurityContext securityContext,
			Defer<IOrganizationController> organizationController,
			Defer<IExchangeServerController> exchangeServerController,
			Defer<IExchangeOnlineController> exchangeOnlineController,
			Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
			Defer<IOffice365LicensesController> office365LicensesController,
			Defer<IRemoteDesktopServicesController> remoteDesktopServicesController,
			Defer<ICynedexCloudFoldersController> cloudFoldersController,
			Defer<ISharePointOnlineController> sharePointOnlineController,
			UserRoleDirectoryReads reads, UserRoleDescriber describer)
		{
			_dbContextFactory = dbContextFactory;
			_taskManager = taskManager;
			_securityContext = securityContext;
			_organizationController = organizationController;
			_exchangeServerController = exchangeServerController;
			_exchangeOnlineController = exchangeOnlineController;
			_microsoftOnlineServicesController = microsoftOnlineServicesController;
			_office365LicensesController = office365LicensesController;
			_remoteDesktopServicesController = remoteDesktopServicesController;
			_cloudFoldersController = cloudFoldersController;
			_sharePointOnlineController = sharePointOnlineController;
			_reads = reads;
			_describer = describer;
		}

		/// <summary>
		/// The account is read without its extra details (third argument false); an unknown
		/// accountId throws the business error instead of returning a state with a null Account.
		/// </summary>
		internal UserState CreateState(ComplianceContext context, int accountId)
		{
			return new UserState
			{
				ItemId = context.ItemId,
				Account = _organizationController.Value.GetAccount(context.ItemId, accountId, false)
					?? throw BusinessErrorCodes.Exception(-5314)
			};
		}

		/// <summary>
		/// Returns an empty result without touching the directory when nothing is requested. With
		/// enforcePermissions false, every requirement goes straight to the apply steps.
		/// </summary>
		internal async Task<UserRoleApplyResult> ApplyAsync(ComplianceContext context, int accountId,
			IReadOnlyCollection<Requirement> requirements, bool revoke, bool enforcePermissions)
		{
			var result = new UserRoleApplyResult();
			if (requirements.Count == 0) return result;
			// The state is created after the empty check, so an unknown account only throws when
			// there is work to do.
			var state = CreateState(context, accountId);

			var granting = new List<Requirement>();
			foreach (Requirement requirement in requirements)
			{
				// A non-null reason means the change is reported in Failed and logged as a
				// warning, and never reaches a controller.
				string missing = enforcePermissions ? MissingPermissionReason(requirement, revoke) : null;
				if (missing != null)
				{
					// The failure line is the add or remove phrase with the reason in parentheses,
					// so the report reads the same as a successful change.
					string line = ChangeDescription(context, requirement, revoke) + " (" + missing + ")";
					result.Failed.Add(line);
					_taskManager.WriteWarning($"User Roles: account {accountId}: failed - {line}");
					continue;
				}
				granting.Add(requirement);
			}

			int itemId = context.ItemId;
			var account = state.Account;

			var rds = granting.Where(r => r.Kind == UserRoleSettingKind.RdsCollection).ToList();
			var intune = granting.Where(r => r.Kind == UserRoleSettingKind.IntuneApp).ToList();
			// On revoke no requirement is treated as a delegate, so delegate kinds stay in the
			// one-by-one loop and reach RevokeAsync, whose default branch throws
			// NotSupportedException for them.
			var delegates = revoke
				? new List<Requirement>()
				: granting.Where(r => UserRolesShared.IsDelegateKind(r.Kind)).ToList();

			// Everything but RDS collections, Intune apps and mailbox delegates first, one
			// by one; those run after, as one set each.
			foreach (var requirement in granting
				.Except(rds).Except(intune).Except(delegates))
			{
				// Each requirement gets its own RunAsync call and a one-element array, so an
				// exception in one change is handled separately from the others. The returned
				// string comes only from GrantAsync; revoke yields null.
				await RunAsync(context, accountId, result, new[] { requirement }, revoke, async () =>
				{
					if (revoke)
					{
						await RevokeAsync(context, state, requirement);
						return null;
					}
					return await GrantAsync(context, state, requirement);
				});
			}

			// RDS collections: the user's current collections with the listed ones added (or removed).
			await RunAsync(context, accountId, result, rds, revoke, () =>
			{
				// A null answer counts as no current collections, so a grant then writes only the
				// listed ones.
				var sessionHosts = _remoteDesktopServicesController.Value.GetRdsCollectionsByAccountId(accountId)
					?? new List<RdsCollection>();
				var collections = sessionHosts.Select(c => c.Id).ToHashSet();
				// Targets are parsed as invariant integers; a non-numeric Target throws inside
				// this callback. Example: current collections {3, 5}, granting "5" and "7" gives
				// {3, 5, 7}; revoking "5" gives {3}.
				foreach (int collectionId in rds.Select(r => int.Parse(r.Target, CultureInfo.InvariantCulture)))
				{
					if (revoke) collections.Remove(collectionId);
					else collections.Add(collectionId);
				}
				// The whole resulting set is sent, which replaces the user's collection membership
				// rather than adding to it.
				UserRolesShared.ThrowIfError(_remoteDesktopServicesController.Value.SetUserToRDSCollections(itemId, accountId, collections.ToList()));
				return Task.FromResult<string>(null);
			});

			// the user's Intune app access, like the RDS collections
			await RunAsync(context, accountId, result, intune, revoke, async () =>
			{
				// Same set merge as the RDS block. A null app list is treated as empty, and the
				// full merged id list is saved back.
				var apps = (await _microsoftOnlineServicesController.Value.GetOrgIntuneAppsByAccountId(itemId, accountId)
					?? new List<IntuneAppOrg>()).Select(a => a.Id).ToHashSet();
				foreach (int appId in intune.Select(r => int.Parse(r.Target, CultureInfo.InvariantCulture)))
				{
					if (revoke) apps.Remove(appId);
					else apps.Add(appId);
				}
				await _microsoftOnlineServicesController.Value.SaveIntuneAppsForAccount(itemId, accountId, apps.ToList());
				return null;
			});

			// the user's mailbox delegates (full control, send as, send on behalf) in one pass
			await RunAsync(context, accountId, result, delegates, revoke, () =>
			{
				// Delegates are always empty on revoke, so this runs only when granting.
				AddDelegates(itemId, account, delegates);
				return Task.FromResult<string>(null);
			});

			return result;
		}

		/// <summary>
		/// Picks the phrase that matches the direction of the change; used for the failure lines
		/// above.
		/// </summary>
		private string ChangeDescription(ComplianceContext context, Requirement requirement, bool revoke)
		{
			return revoke ? RemoveDescription(context, requirement) : AddDescription(context, requirement);
		}

		/// <summary>
		/// Returns a string only for licenses, through GrantLicenseAsync; every other kind returns
		/// null after its controller call. Unlisted kinds throw NotSupportedException.
		/// </summary>
		private async Task<string> GrantAsync(ComplianceContext context, UserState state, Requirement requirement)
		{
			int itemId = context.ItemId;
			var account = state.Account;
			int accountId = account.AccountId;

			switch (requirement.Kind)
			{
				case UserRoleSettingKind.SecurityGroup:
					var securityGroup = _reads.FindSecurityGroup(context, requirement.Target)
						?? throw new InvalidOperationException("Security group not found");
					UserRolesShared.ThrowIfError(_organizationController.Value.AddObjectToSecurityGroup(itemId, accountId, securityGroup.AccountName));
					break;
				case UserRoleSettingKind.DistributionList:
					var distributionList = _reads.FindDistributionList(context, requirement.Target)
						?? throw new InvalidOperationException("Distribution list not found");
					// A list stored with the SecurityGroup account type is added to through
					// Exchange Online by email addresses; any other list goes through the Exchange
					// server by account name and id.
					if (distributionList.AccountType == ExchangeAccountType.SecurityGroup)
						_exchangeOnlineController.Value.AddDistributionGroupMember(itemId, distributionList.PrimaryEmailAddress, account.PrimaryEmailAddress);
					else
						UserRolesShared.ThrowIfError(_exchangeServerController.Value.AddDistributionListMember(itemId, distributionList.AccountName, accountId));
					break;
				case UserRoleSettingKind.Microsoft365Group:
					var microsoft365Group = _reads.FindMicrosoft365Group(context, requirement.Target)
						?? throw new InvalidOperationException("Microsoft 365 group not found");
					_microsoftOnlineServicesController.Value.AddUserToMicrosoft365Group(itemId, microsoft365Group.ObjectId, account.UserPrincipalName);
					break;
				case UserRoleSettingKind.SharedFolder:
					// If the user already has an own entry, only its access level is overwritten,
					// so no duplicate entry is added. Otherwise a user entry is appended; a null
					// permission array counts as empty.
					UpdateFolderPermissions(itemId, requirement.Target, permissions =>
					{
						var existing = UserRolesShared.FindFolderEntry(permissions, accountId);
						if (existing != null)
						{
							existing.Access = requirement.Expected;
							return;
						}
						// GroupAccountId -1 and IsGroup false mark the new entry as the user's own
						// rather than a group's.
						permissions.Permissions = (permissions.Permissions ?? Array.Empty<ESPermission>()).Append(new ESPermission
						{
							Access = requirement.Expected,
							Account = account.AccountName,
							IsGroup = false,
							GroupAccountId = -1,
							UserAccointId = accountId,
							UserPrincipalName = account.UserPrincipalName
						}).ToArray();
					});
					break;
				case UserRoleSettingKind.SharePointPermission:
					var siteListPermission = requirement.SiteList;
					_sharePointOnlineController.Value.AddListUserPermissionLevel(itemId, siteListPermission.SiteList.SiteUrl, account.UserPrincipalName, siteListPermission.SiteList.Id, siteListPermission.Permission);
					break;
				case UserRoleSettingKind.License:
					return await GrantLicenseAsync(context, state, requirement);
				case UserRoleSettingKind.Flag:
					await SetFlagAsync(context, state, requirement);
					break;
				case UserRoleSettingKind.Value:
					await SetValueAsync(context, state, requirement);
					break;
				default:
					throw new NotSupportedException($"{requirement.Kind} cannot be applied");
			}
			return null;
		}

		/// <summary>
		/// Only security groups, SharePoint list permissions and shared folders can be revoked.
		/// Every other kind, including distribution lists, Microsoft 365 groups, flags, values and
		/// licenses, throws NotSupportedException. The work is synchronous, and a completed task is
		/// returned.
		/// </summary>
		private Task RevokeAsync(ComplianceContext context, UserState state, Requirement requirement)
		{
			int itemId = context.ItemId;
			int accountId = state.Account.AccountId;
			switch (requirement.Kind)
			{
				case UserRoleSettingKind.SecurityGroup:
					var securityGroup = _reads.FindSecurityGroup(context, requirement.Target)
						?? throw new InvalidOperationException("Security group not found");
					UserRolesShared.ThrowIfError(_organizationController.Value.DeleteObjectFromSecurityGroup(itemId, accountId, securityGroup.AccountName));
					break;
				case UserRoleSettingKind.SharePointPermission:
					var siteListPermission = requirement.SiteList;
					_sharePointOnlineController.Value.RemoveListUserPermissionLevel(itemId, siteListPermission.SiteList.SiteUrl, state.Account.UserPrincipalName, siteListPermission.SiteList.Id, siteListPermission.Permission);
					break;
				case UserRoleSettingKind.SharedFolder:
					UpdateFolderPermissions(itemId, requirement.Target, permissions =>
					{
						// Access that reaches the user only through a group cannot be removed
						// here, so the call fails instead of silently doing nothing.
						if (UserRolesShared.FindFolderEntry(permissions, accountId) == null)
							throw new InvalidOperationException("The user has no own entry on the folder (the access comes from a group).");
						// Keeps every group entry and every user entry for other accounts,
						// removing all of this user's own entries.
						permissions.Permissions = (permissions.Permissions ?? Array.Empty<ESPermission>()).Where(p => p.IsGroup || p.UserAccointId != accountId).ToArray();
					});
					break;
				default:
					throw new NotSupportedException($"{requirement.Kind} is not revoked automatically");
			}
			return Task.CompletedTask;
		}

		// a shared folder's permission list (user and group entries) is read, changed,
		// and written back
		private void UpdateFolderPermissions(int itemId, string folderName, Action<EsPermissionsWithHash> change)
		{
			// The folder is resolved first so that its stored Name, not the requested name, is
			// used for the permission read and write.
			var folder = _cloudFoldersController.Value.GetFolder(itemId, folderName, false, false, false, false)
				?? throw new InvalidOperationException("Shared folder not found");
			var permissions = _cloudFoldersController.Value.GetFolderPermissionsWithMembers(itemId, folder.Name, true)
				?? throw new InvalidOperationException("The folder permissions could not be read");
			// If the change callback throws, nothing is written back, so a failed revoke leaves
			// the folder permissions as they were.
			change(permissions);
			UserRolesShared.ThrowIfError(_cloudFoldersController.Value.SetESFolderPermissionSettings(itemId, folder.Name, permissions));
		}

		// Adds the given users as the account's mailbox delegates (full control,
		// Send As, or Send on behalf).
		private void AddDelegates(int itemId, OrganizationUser account, IReadOnlyCollection<Requirement> requirements)
		{
			string mailbox = account.PrimaryEmailAddress;
			// Reading the delegation first lets the update include the existing send-on-behalf
			// users. Any warning aborts the update, so a partial read never overwrites the
			// delegates.
			var existing = _exchangeOnlineController.Value.GetMailboxDelegation(itemId, mailbox)
				?? throw new InvalidOperationException("The mailbox delegation could not be read");
			if (existing.Warnings != null && existing.Warnings.Count > 0)
				throw new InvalidOperationException("The current delegates could not be read: " + string.Join("; ", existing.Warnings));
			// the current send on behalf entries are carried in the update
			var sendOnBehalf = (existing.SendOnBehalfUsers ?? new List<ExchangeOnlineMailboxSendOnBehalfItem>())
				.Select(u => new ExchangeOnlineMailboxSendOnBehalfItem { User = u.User, MailboxIdentity = mailbox }).ToList();
			// The current full-access, send-as, calendar and contacts lists are sent empty, and
			// only the New lists carry added entries.
			var update = new ExchangeOnlineMailboxDelegationUpdate
			{
				FullAccessUsers = new List<ExchangeOnlineMailboxFullAccessItem>(),
				NewFullAccessUsers = new List<ExchangeOnlineMailboxFullAccessItem>(),
				SendAsUsers = new List<ExchangeOnlineMailboxSendAsItem>(),
				NewSendAsUsers = new List<ExchangeOnlineMailboxSendAsItem>(),
				SendOnBehalfUsers = sendOnBehalf.ToList(),
				NewSendOnBehalfUsers = sendOnBehalf,
				CalendarAccessUsers = new List<ExchangeOnlineMailboxFolderAccessItem>(),
				NewCalendarAccessUsers = new List<ExchangeOnlineMailboxFolderAccessItem>(),
				ContactsAccessUsers = new List<ExchangeOnlineMailboxFolderAccessItem>(),
				NewContactsAccessUsers = new List<ExchangeOnlineMailboxFolderAccessItem>(),
			};
			foreach (Requirement requirement in requirements)
			{
				switch (requirement.Kind)
				{
					case UserRoleSettingKind.FullAccessDelegate:
						update.NewFullAccessUsers.Add(new ExchangeOnlineMailboxFullAccessItem { User = requirement.Target, MailboxIdentity = mailbox });
						break;
					case UserRoleSettingKind.SendAsDelegate:
						update.NewSendAsUsers.Add(new ExchangeOnlineMailboxSendAsItem { Trustee = requirement.Target, MailboxIdentity = mailbox });
						break;
					// Any delegate kind other than full access and send as lands here as send on
					// behalf.
					default:
						update.NewSendOnBehalfUsers.Add(new ExchangeOnlineMailboxSendOnBehalfItem { User = requirement.Target, MailboxIdentity = mailbox });
						break;
				}
			}
			_exchangeOnlineController.Value.SaveMailboxDelegation(itemId, mailbox, update);
		}

		// Checks that the acting user can do the change; null when allowed.
		internal string MissingPermissionReason(Requirement requirement, bool revoke)
		{
			// The shared rule decides which permission each kind and direction needs, and
			// HasPermission answers it through the cache.
			return UserRolesShared.PermissionReason(requirement, revoke, HasPermission);
		}

		private bool HasPermission(PeerPerm perm, RoleAccessType access)
		{
			// The lock guards the cache and the check swap together, so the setter cannot clear
			// the cache in the middle of a lookup.
			lock (_permissionCache)
			{
				if (!_permissionCache.TryGetValue((perm, access), out bool value))
				{
					// An installed PermissionCheck replaces the security context's peer-permission
					// test; either answer is cached under the (perm, access) pair.
					value = (_permissionCheck ?? ((p, a) => _securityContext.HasPeerPerm(p, a)))(perm, access);
					_permissionCache[(perm, access)] = value;
				}
				return value;
			}
		}

		/// <summary>
		/// Null means the security context decides; set through PermissionCheck.
		/// </summary>
		private Func<PeerPerm, RoleAccessType, bool> _permissionCheck;

		// the checked permissions, cached: one pass of a user checks each only once
		private readonly Dictionary<(PeerPerm, RoleAccessType), bool> _permissionCache = new Dictionary<(PeerPerm, RoleAccessType), bool>();

		/// <summary>
		/// Setting a new check clears the cache, so answers from the previous checker are not
		/// reused.
		/// </summary>
		internal Func<PeerPerm, RoleAccessType, bool> PermissionCheck
		{
			get
			{
				return _permissionCheck;
			}
			set
			{
				lock (_permissionCache)
				{
					_permissionCheck = value;
					_permissionCache.Clear();
				}
			}
		}

		/// <summary>
		/// Flags can only be switched on here; every case writes true. An unknown Field throws
		/// NotSupportedException.
		/// </summary>
		private async Task SetFlagAsync(ComplianceContext context, UserState state, Requirement requirement)
		{
			int itemId = context.ItemId;
			int accountId = state.Account.AccountId;
			switch (requirement.Field)
			{
				case "IsVip":
					await _organizationController.Value.SetOrganizationUserIsVip(itemId, accountId, true);
					break;
				case "PasswordNeverExpired":
					UserRolesShared.ThrowIfError(_organizationController.Value.SetUserPasswordNeverExpires(itemId, accountId, true));
					break;
				case "ExcludeFromMailboxLogonBlocking":
					_organizationController.Value.SetAccountBlockingExcluding(accountId, true);
					break;
				case "BlockLocalSignatures":
					_exchangeServerController.Value.SetSignatureBlockLocal(itemId, accountId, true);
					break;
				case "ExcludeFromMfaCompliance":
					// The exclusion, its reason naming the roles and the local timestamp are saved
					// first, and the MFA compliance state is recomputed afterwards. The
					// recalculation therefore sees the new exclusion.
					UpdateAccountColumns(accountId, a =>
					{
						a.ExcludeFromMFACompliance = true;
						a.ExclusionReasonMFACompliance = "User Role: " + UserRolesShared.JoinNames(requirement.RoleNames);
						a.ExclusionReasonMFAComplianceUpdatedOn = DateTime.Now;
					});
					_organizationController.Value.UpdateSecurityComplianceMfaStateForUser(itemId, accountId);
					break;
				case "AutoRenewPassword":
					UpdateAccountColumns(accountId, a => a.AutoRenewPassword = true);
					break;
				case "ExcludeFromInactivityReport":
					UpdateAccountColumns(accountId, a => a.ExcludedFromIUReport = true);
					break;
				case "ExcludeFromMailchimpSyncing":
					UpdateAccountColumns(accountId, a => a.ExcludeFromMailchimpSync = true);
					break;
				default:
					throw new NotSupportedException(requirement.Field + " cannot be applied automatically");
			}
		}

		private async Task SetValueAsync(ComplianceContext context, UserState state, Requirement requirement)
		{
			int itemId = context.ItemId;
			var account = state.Account;
			// Expected is parsed before the field is checked, so a non-numeric value throws
			// FormatException even for a field that would be unsupported.
			int value = int.Parse(requirement.Expected, CultureInfo.InvariantCulture);
			switch (requirement.Field)
			{
				case "ServiceLevelId":
					UserRolesShared.ThrowIfError(_organizationController.Value.SetUserServiceLevel(itemId, account.AccountId, value));
					break;
				case "MailboxType":
					UserRolesShared.ThrowIfError(_exchangeOnlineController.Value.SetMailBoxType(itemId, account.PrimaryEmailAddress, value));
					break;
				case "DeclaimerId":
					// Exchange Online for a Microsoft 365 user with a mailbox, the Exchange server otherwise
					if (account.IsO365Account && state.HasMailbox)
						await _exchangeOnlineController.Value.AddDisclaimerMember(itemId, account.AccountId, value);
					else
						await _exchangeServerController.Value.AddDisclaimerMember(itemId, account.AccountId, value);
					break;
				case "EmailSignatureId":
				case "ReplySignatureId":
					var current = _exchangeServerController.Value.GetEmailSignatureSettings(account.AccountId);
					// Ids of zero or less, or missing settings, become null, so only real
					// signatures are carried over. Example: current 4 and 0; setting
					// EmailSignatureId to 9 sends (9, null).
					int? emailSignatureId = current?.SignatureId > 0 ? current.SignatureId : null;
					int? replySignatureId = current?.ReplySignatureId > 0 ? current.ReplySignatureId : null;
					if (requirement.Field == "EmailSignatureId") emailSignatureId = value;
					else replySignatureId = value;
					await _exchangeServerController.Value.SetExchangeAccountSignaturesAsync(account.AccountId, emailSignatureId, replySignatureId, itemId);
					break;
				case "DeviceProfileOverride":
					UpdateAccountColumns(account.AccountId, a => a.DeviceProfileOverride = value);
					break;
				default:
					throw new NotSupportedException(requirement.Field + " cannot be applied automatically");
			}
		}

		// rewrites an account's own compliance columns
		private void UpdateAccountColumns(int accountId, Action<Data.Entity.Entities.ExchangeAccountsEntity> update)
		{
			// Each call opens its own context and saves at once, so two column updates for one
			// user run as two separate saves.
			using var db = _dbContextFactory.Create();
			var entity = db.ExchangeAccounts.Find(accountId)
				?? throw new InvalidOperationException("Account not found");
			update(entity);
			db.SaveChanges();
		}

		internal string AddDescription(ComplianceContext context, Requirement requirement)
		{
			return _describer.Phrase("Add", context, requirement);
		}

		internal string KeptDescription(ComplianceContext context, Requirement requirement)
		{
			string action = _describer.Phrase("Kept", context, requirement);
			// Upper-cases only the first character, so a phrase starting "kept" becomes "Kept"; an
			// empty phrase is returned unchanged.
			return action.Length == 0 ? action : char.ToUpperInvariant(action[0]) + action.Substring(1);
		}

		internal string RemoveDescription(ComplianceContext context, Requirement requirement)
		{
			return _describer.Phrase("Remove", context, requirement);
		}
	}
}
