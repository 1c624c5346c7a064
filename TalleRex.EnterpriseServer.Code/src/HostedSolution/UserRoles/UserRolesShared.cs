using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using BusinessErrorException = TalleRex.Providers.Base.Common.BusinessErrorException;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	/// <summary>
	/// Helpers shared by the User Roles code: validation, the organization scope checks,
	/// the permissions a change needs, and the texts shown to the administrator.
	/// </summary>
	internal static class UserRolesShared
	{
		internal const String TaskSource = "USER_ROLES";
		internal const int AutoRecheckMaxUsers = 500;
		internal const String ConflictPrefix = "Conflict";
		internal const int MaxBulkAccounts = 50;
		internal const String LicensePurchaseWarning =
			"May order a new subscription seat from Microsoft (billable) if no seat is free.";
		internal const int PerOrganizationServiceLevelReadLimit = 100;
		internal const int DefaultHistoryEntries = 100;
		internal const int MaxHistoryEntries = 500;
		internal const String UnverifiedFallbackText = "Some settings could not be verified during the last check.";

		internal static readonly TimeSpan NewAccountWindow = TimeSpan.FromMinutes(30);

		/// <summary>The setting kinds that can be revoked.</summary>
		internal static readonly HashSet<UserRoleSettingKind> RevocableKinds = new()
		{
			UserRoleSettingKind.SecurityGroup,
			UserRoleSettingKind.SharedFolder,
			UserRoleSettingKind.DistributionList,
			UserRoleSettingKind.SharePointPermission
		};

		/// <summary>The license setting kinds.</summary>
		internal static readonly HashSet<UserRoleSettingKind> LicenseKinds = new()
		{
			UserRoleSettingKind.License
		};

		/// <summary>
		/// How long a missing mailbox is treated as still being provisioned.
		/// </summary>
		internal static readonly TimeSpan PendingMailboxWindow = TimeSpan.FromHours(48);

		internal static readonly TimeSpan ResolvedTemplateCacheTime = TimeSpan.FromSeconds(60);
		internal static readonly TimeSpan PushStatusKeepTime = TimeSpan.FromHours(3);
		internal static readonly TimeSpan PushJoinMaxAge = TimeSpan.FromHours(2);
		internal static readonly object PushStartLock = new object();

		/// <summary>Reason shown to an administrator while a mailbox is being provisioned.</summary>
		internal static string PendingMailboxReason =>
			UserRolesTexts.Get("Reason.PendingMailbox");

		/// <summary>True when the exception is a cancellation requested through the token or,
		/// without a cancellable token, one that is neither a task cancellation nor a timeout.</summary>
		internal static bool IsTaskCancel(Exception ex, CancellationToken token = default)
		{
			// With a cancellable token only a requested cancellation counts. Without one, a
			// TaskCanceledException or a cancellation wrapping a TimeoutException is treated as a
			// timeout, not a cancel.
			return ex is OperationCanceledException &&
				(token.IsCancellationRequested ||
					(!token.CanBeCanceled && ex is not TaskCanceledException &&
						ex.InnerException is not TimeoutException));
		}

		/// <summary>
		/// Computes <paramref name="load"/> once per <paramref name="context"/> and stores the
		/// result (or the failure, which is rethrown from there on) under <paramref name="key"/>.
		/// </summary>
		internal static T Remember<T>(
			ComplianceContext context, String key, Func<T> load)
		{
			// A stored CachedFailure is rethrown with its original stack, so a failed load is
			// never retried within the same context; the cast below only runs for a successful
			// result.
			if (context.Cache.TryGetValue(key, out var cached))
			{
				(cached as CachedFailure)?.Error.Throw();
				return (T)cached;
			}

			try
			{
				var result = load();
				context.Cache[key] = result;
				return result;
			}
			catch (Exception ex)
			{
				// The failure is cached before rethrowing so later callers for the same key see
				// the same exception instead of running the load again.
				context.Cache[key] = new CachedFailure(ExceptionDispatchInfo.Capture(ex));
				throw;
			}
		}

		/// <summary>
		/// One more sentence on how to resolve a conflict of this kind of setting.
		/// </summary>
		internal static String ConflictResolutionHint(Requirement requirement)
		{
			return requirement.Kind == UserRoleSettingKind.SharePointPermission
				? UserRolesTexts.Get("ConflictHint.SharePoint")
				: requirement.Field == "SharedFoldersPermission"
					? UserRolesTexts.Get("ConflictHint.SharedFolder")
					: UserRolesTexts.Get("ConflictHint.Default");
		}

		/// <summary>
		/// True when <paramref name="heldOffers"/> cover the base license
		/// <paramref name="requiredOffer"/>, directly or through the company's replacement
		/// rule.
		/// </summary>
		internal static Boolean IsLicenseHeld(
			String requiredOffer, IReadOnlyCollection<String> heldOffers,
			IReadOnlyDictionary<String, HashSet<String>> upgrades)
		{
			// A passed set is used as is and keeps its own comparer; any other collection is
			// copied into a case-insensitive set.
			ISet<String> held = heldOffers as ISet<String>
				?? heldOffers.ToHashSet(StringComparer.OrdinalIgnoreCase);

			if (held.Contains(requiredOffer))
				return true;

			// A replacement rule counts only when at least one of its replacement offers is held;
			// a required offer with no rule needs the exact offer.
			return upgrades.TryGetValue(requiredOffer, out HashSet<String> replacements) &&
				replacements.Overlaps(held);
		}

		/// <summary>
		/// True when <paramref name="account"/> is the same user as the one identified by
		/// the cached AccountId or the cached user principal name.
		/// </summary>
		internal static Boolean IsSameUser(int accountId, String userPrincipalName,
			OrganizationUser account)
		{
			// Either identity is enough: a positive AccountId match, or a case-insensitive
			// principal name match where both names are non-empty. Two empty names never match.
			return (accountId > 0 && accountId == account.AccountId)
				|| (!String.IsNullOrEmpty(userPrincipalName)
					&& !String.IsNullOrEmpty(account.UserPrincipalName)
					&& String.Equals(userPrincipalName, account.UserPrincipalName,
						StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The account's bare name - <see cref="OrganizationUser.SamAccountName"/> without
		/// the domain part, or <see cref="OrganizationUser.AccountName"/> when that is empty;
		/// an empty string when there is neither.
		/// </summary>
		internal static String BareAccountName(OrganizationUser account)
		{
			String name = String.IsNullOrEmpty(account.SamAccountName)
				? account.AccountName : account.SamAccountName;
			// Only the part after the last backslash is kept, so "DOMAIN\jsmith" gives "jsmith"; a
			// null name gives an empty string.
			int slash = name?.LastIndexOf('\\') ?? -1;
			return slash < 0 ? name ?? String.Empty : name[(slash + 1)..];
		}

		internal static Evaluation Result(Boolean present) => new() { Present = present };
		internal static Evaluation Missing(String reason) =>
			new() { Present = false, CanFix = false, CannotFixReason = reason };

		/// <summary>
		/// An entry that does not exist and that cannot be created at all because the
		/// definition itself is broken (see <see cref="Evaluation.DefinitionProblem"/>).
		/// </summary>
		internal static Evaluation Dangling(String reason) =>
			new() { Present = false, CanFix = false, CannotFixReason = reason, DefinitionProblem = reason };

		internal static Evaluation Pending() =>
			new() { Present = false, CanFix = false, CannotFixReason = PendingMailboxReason, Pending = true };

		/// <summary>
		/// The account's own (non-group) entry in the folder permissions, or null.
		/// </summary>
		internal static ESPermission FindFolderEntry(
			EsPermissionsWithHash permissions, int accountId)
		{
			return (permissions.Permissions ?? Array.Empty<ESPermission>())
				.FirstOrDefault(p => !p.IsGroup && p.UserAccointId == accountId);
		}

		/// <summary>
		/// True when the entry's access level meets the required one. Comparison is on the
		/// letters only, case-insensitive. "ReadWrite" satisfies "ReadOnly"; an empty
		/// required level is met by any non-empty one.
		/// </summary>
		internal static Boolean FolderAccessSatisfies(String actual, String required)
		{
			if (String.IsNullOrWhiteSpace(required))
				return !String.IsNullOrWhiteSpace(actual);

			String have = Letters(actual);
			String need = Letters(required);

			// Only letters are compared, so "Read-Write" and "readwrite" are equal. ReadWrite is
			// the only level that covers a different one.
			return have == need
				|| (need == "readonly" && have == "readwrite");
		}

		internal static Boolean PermissionLevelSatisfies(RoleDefinition actual, RoleDefinition required)
		{
			// Unspecified never satisfies, on either side, even against itself.
			if (actual == RoleDefinition.Unspecified || required == RoleDefinition.Unspecified)
				return false;

			// A lower RoleDefinition value is treated as the stronger level, so any level at or
			// below the required one passes.
			return actual <= required;
		}

		internal static String DescribeListAccess(
			(List<RoleDefinition> Direct, List<(RoleDefinition Level, String Group)> Via) access)
		{
			// Direct levels come first, then group grants as "Level (Group)"; Distinct drops
			// repeated texts. An empty result gives null, not an empty string.
			List<String> parts = access.Direct.Select(l => l.ToString())
				.Concat(access.Via.Select(g => $"{g.Level} ({g.Group})")).Distinct().ToList();

			return parts.Count == 0 ? null : String.Join(", ", parts);
		}

		/// <summary>
		/// The localized label of one setting, for the check dialog; the field name itself
		/// when there is no text for it.
		/// </summary>
		internal static String FieldTitle(String field)
		{
			// A missing text falls back to the raw field name, so an unknown field still shows
			// something.
			return field == null ? String.Empty
				: UserRolesTexts.TryGet("Field." + field) ?? field;
		}

		/// <summary>The names as one list, with the localized "and" before the last one.</summary>
		internal static String JoinNames(IReadOnlyList<String> names)
		{
			// Three names give "a, b" + the localized "and" + "c"; the "and" text carries its own
			// spacing.
			return names.Count switch
			{
				0 => UserRolesTexts.Get("Names.TheUserRoles"),
				1 => names[0],
				_ => String.Join(", ", names.Take(names.Count - 1)) + UserRolesTexts.Get("Names.And")
					+ names[names.Count - 1]
			};
		}

		/// <summary>The fields that identify a conflict, combined for the dialog.</summary>
		internal static String ConflictIdentity(UserRoleConflict conflict) =>
			$"{conflict.Field}|{conflict.Key}|{conflict.DisplayName}";

		/// <summary>The analysed changes the administrator asked to have applied.</summary>
		internal static List<Requirement> SelectChanges(
			IEnumerable<UserRoleChange> changes, String[] changeKeys,
			IReadOnlyDictionary<String, Requirement> requirements,
			IReadOnlySet<UserRoleSettingKind> excludedKinds, List<String> skipped)
		{
			// A null key list means no explicit choice, and each change's SelectedByDefault
			// decides instead. An empty array selects nothing.
			HashSet<String> chosen = changeKeys != null
				? new HashSet<String>(changeKeys, StringComparer.OrdinalIgnoreCase) : null;
			var selected = new List<Requirement>();

			foreach (UserRoleChange change in changes)
			{
				if (!change.CanApply || !(chosen == null
						? change.SelectedByDefault : chosen.Contains(change.Key)))
					continue;

				// A change without an analysed requirement is dropped silently, unlike an excluded
				// kind, which is reported in skipped.
				if (!requirements.TryGetValue(change.Key, out Requirement requirement) || requirement == null)
					continue;

				if (excludedKinds != null && excludedKinds.Contains(change.Kind))
				{
					// skipped is written to by this method, so the caller must pass a non-null
					// list.
					skipped.Add(change.Kind == UserRoleSettingKind.License
						? change.Description
							+ " (not applied: licenses are only applied in bulk when asked for)"
						: change.Description + " (left out of this operation)");
					continue;
				}

				selected.Add(requirement);
			}

			return selected;
		}

		/// <summary>
		/// One sentence for the administrator auditing the organization: what was asked,
		/// what changed and what could not be done.
		/// </summary>
		internal static String BuildAuditMessage(String action, UserRoleApplyResult result)
		{
			var message = action;

			if (result.Applied.Count > 0)
				message += ". Changed: " + String.Join("; ", result.Applied);

			if (result.Failed.Count > 0)
				message += ". Failed: " + String.Join("; ", result.Failed);

			if (result.Skipped.Count > 0)
				message += ". Not applied: " + String.Join("; ", result.Skipped);

			return message;
		}

		/// <summary>which kinds of setting a group of changes carries</summary>
		internal static String DescribeKinds(IEnumerable<UserRoleChange> changes) =>
			String.Join(", ", changes.Select(c => c.Kind).Distinct());

		/// <summary>Refuses a change while the compliance context is read-only.</summary>
		internal static void DemandNotReadOnly(ComplianceContext context)
		{
			if (context.IsReadOnly)
				throw BusinessErrorCodes.Exception(-5312);
		}

		/// <summary>The distinct positive ids, at most <see cref="MaxBulkAccounts"/> of them.</summary>
		internal static List<int> NormalizeBulkAccountIds(IReadOnlyList<int> accountIds)
		{
			// Null input is treated as empty. Non-positive ids and duplicates are removed before
			// the limit is checked, so 60 entries holding 50 distinct ids pass.
			var ids = (accountIds ?? Array.Empty<int>()).Where(id => id > 0).Distinct().ToList();

			if (ids.Count > MaxBulkAccounts)
				throw BusinessErrorCodes.Exception(-5330,
					$"{ids.Count} users were given for one User Roles operation, at most {MaxBulkAccounts} are allowed.");
			return ids;
		}

		/// <summary>
		/// The setting kinds the administrator asked to leave alone. An unknown name is an
		/// argument error rather than a silent failure.
		/// </summary>
		internal static HashSet<UserRoleSettingKind> ParseExcludedKinds(
			IEnumerable<String> names)
		{
			var kinds = new HashSet<UserRoleSettingKind>();

			foreach (String name in (names ?? Array.Empty<String>()).Where(n => !String.IsNullOrWhiteSpace(n)))
			{
				// Enum.TryParse also accepts numeric strings such as "999", and IsDefined rejects
				// those that name no member.
				if (!Enum.TryParse(name.Trim(), ignoreCase: true, out UserRoleSettingKind kind)
					|| !Enum.IsDefined(kind))
				{
					throw new ArgumentException($"'{name}' is not a User Role setting kind.", nameof(names));
				}

				kinds.Add(kind);
			}

			return kinds;
		}

		internal static Boolean IsDelegateKind(UserRoleSettingKind kind) =>
			kind == UserRoleSettingKind.FullAccessDelegate
			|| kind == UserRoleSettingKind.SendAsDelegate
			|| kind == UserRoleSettingKind.SendOnBehalfDelegate;

		/// <summary>
		/// Why the administrator may not change this setting - null when they may.
		/// </summary>
		internal static String PermissionReason(Requirement requirement, bool revoke,
			Func<PeerPerm, RoleAccessType, bool> hasPermission)
		{
			List<(PeerPerm Peer, RoleAccessType Level)> required =
				RequiredPermissions(requirement, revoke);

			// Holding any one of the listed permissions is enough. A kind with no listed
			// permissions needs none.
			if (required.Count == 0 || required.Any(p => hasPermission(p.Peer, p.Level)))
				return null;

			// The Users-specific text is used only when that is the sole permission asked for.
			return required.Count == 1 && required[0].Peer == PeerPerm.Users_Permission
				? "You need the Users permission to change this setting."
				: "You do not have permission to change this setting.";
		}

		/// <summary>Permissions the calling administrator must hold for the role's change.</summary>
		internal static List<(PeerPerm Peer, RoleAccessType Level)> RequiredPermissions(
			Requirement requirement, Boolean revoke)
		{
			// Arms are tried in order. The guarded arm for kind 20 with field
			// "BlockLocalSignatures" must stay above the later arm that maps kind 20 to the Users
			// permission. Unlisted kinds need nothing.
			return requirement.Kind switch
			{
				UserRoleSettingKind.SecurityGroup => new()
				{ ((PeerPerm)154, revoke ? (RoleAccessType)50 : (RoleAccessType)22) },
				(UserRoleSettingKind)1 => new()
				{
					((PeerPerm)178, RoleAccessType.Write),
					((PeerPerm)193, RoleAccessType.Write)
				},
				(UserRoleSettingKind)2 => new()
					{ ((PeerPerm)169, RoleAccessType.Write) },
				UserRoleSettingKind.SharedFolder => new()
					{ ((PeerPerm)219, RoleAccessType.Write) },
				UserRoleSettingKind.SharePointPermission => new()
					{ ((PeerPerm)211, RoleAccessType.Write) },
				// The merged shared-folders permission level is a Value requirement on that field.
				UserRoleSettingKind.Value when requirement.Field == "SharedFoldersPermission" => new()
				{
					((PeerPerm)228, RoleAccessType.Write),
					((PeerPerm)58, RoleAccessType.Write)
				},
				UserRoleSettingKind.FullAccessDelegate
				or UserRoleSettingKind.SendAsDelegate
				or UserRoleSettingKind.SendOnBehalfDelegate => new()
					{ ((PeerPerm)191, RoleAccessType.Write) },
				(UserRoleSettingKind)20 when requirement.Field == "BlockLocalSignatures" => new()
					{ ((PeerPerm)176, RoleAccessType.Write) },
				UserRoleSettingKind.Value => requirement.Field switch
				{
					"MailboxType" => new()
					{ ((PeerPerm)191, RoleAccessType.Write) },
					"DeclaimerId" => new()
					{
						((PeerPerm)191, RoleAccessType.Write),
						((PeerPerm)189, RoleAccessType.Write)
					},
					"EmailSignatureId" or "ReplySignatureId" => new()
					{ ((PeerPerm)190, RoleAccessType.Write) },
					_ => new() { (PeerPerm.Users_Permission, RoleAccessType.Write) }
				},
				UserRoleSettingKind.License or (UserRoleSettingKind)20 => new()
					{ (PeerPerm.Users_Permission, RoleAccessType.Write) },
				_ => new()
			};
		}

		/// <summary>Throws the code the detail carries, or generic failure when there is none.</summary>
		internal static void ThrowIfError(int result)
		{
			// Only negative results are error codes; zero and positive values pass.
			if (result < 0)
				throw BusinessErrorCodes.Exception(result);
		}

		/// <summary>
		/// The task-log text for a failed apply: the operation's own message, which names
		/// the concrete setting and the failure, not a bare service code.
		/// </summary>
		internal static String ReasonText(Exception ex)
		{
			if (ex is BusinessErrorException businessError)
			{
				// Null errors and blank messages are dropped; when nothing remains, the generic
				// task-log pointer is used.
				var messages = businessError.Errors?.Select(e => e?.Message)
					.Where(m => !String.IsNullOrWhiteSpace(m)).ToList();

				return messages?.Count > 0 ? String.Join("; ", messages)
					: UserRolesTexts.Get("Reason.SeeTaskLog");
			}
			if (ex is UserRoleApplyException userRoleError)
				return userRoleError.Message;

			return UserRolesTexts.Get("Reason.SeeTaskLog");
		}

		/// <summary>
		/// The text shown to a user for a failed apply: the operation's own text for business
		/// and apply errors, for anything else only a pointer to the task log.
		/// </summary>
		internal static String FailureText(Exception ex)
		{
			// Other exceptions are not shown in detail to the user, only a pointer to the task
			// log.
			return ex is BusinessErrorException or UserRoleApplyException
				? ReasonText(ex)
				: UserRolesTexts.Get("Failure.SeeTaskLog");
		}

		/// <summary>Throws the error codes of a failed provider result object.</summary>
		internal static void ThrowIfError(
			TalleRex.Providers.Base.ResultObjects.ResultObject result)
		{
			// A null result is not treated as a failure here.
			if (result is { IsSuccess: false })
				throw new UserRoleApplyException(
					String.Join(", ", result.ErrorCodes ?? new List<String>()), null);
		}

		/// <summary>
		/// Detaches every role linked to the template, removes the template and returns the
		/// detached roles.
		/// </summary>
		internal static List<UserRolesEntity> UnlinkAndRemoveTemplate(
			EnterpriseServerContext db, UserRolesEntity template)
		{
			// Linked roles are detached, with their applied hash cleared, before the template is
			// removed, all in one SaveChanges, so no role keeps a reference to the deleted
			// template.
			var linked = db.UserRoles.Where(r => r.TemplateId == template.Id).ToList();
			foreach (UserRolesEntity role in linked)
			{
				role.TemplateId = null;
				role.TemplateAppliedHash = null;
			}

			db.UserRoles.Remove(template);
			db.SaveChanges();
			return linked;
		}

		/// <summary>One short line for a failed scheduled apply: just the reasons.</summary>
		internal static String DescribeError(Exception ex)
		{
			// A code unknown to BusinessErrorCodes (index 0) falls back to the message, or to the
			// code itself when the message is null.
			return ex is BusinessErrorException businessError
				? String.Join(" ", businessError.Errors.Select(e =>
					BusinessErrorCodes.GetIndex(e.Code) == 0
						? e.Message ?? e.Code
						: BusinessErrorCodes.Localize(BusinessErrorCodes.GetIndex(e.Code))))
				: "failed - see the task log";
		}

		internal static void DemandTemplateUser(int userId)
		{
			if (userId <= 0)
				throw new ArgumentException("A user is required for User Role templates.", nameof(userId));
		}

		/// <summary>
		/// The display names of the offers, by the base offer they derive from. The first
		/// name seen per base wins.
		/// </summary>
		internal static Dictionary<String, String> GetLicenseOfferNames(
			EnterpriseServerContext db)
		{
			// Offers are loaded first and grouped in memory because OfferBase runs as .NET code.
			// Blank display names are dropped before the first name per base is picked.
			return db.O365Offers.AsNoTracking()
				.Select(o => new { o.OfferId, o.DisplayName })
				.ToList()
				.Where(o => !String.IsNullOrWhiteSpace(o.DisplayName))
				.GroupBy(o => UserRoleRequirements.OfferBase(o.OfferId),
					StringComparer.OrdinalIgnoreCase)
				.ToDictionary(g => g.Key, g => g.First().DisplayName,
					StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>The date as the user-facing text, "never" when absent.</summary>
		internal static String FormatDate(DateTime? date)
		{
			// The invariant culture keeps the text the same on every server locale.
			return date.HasValue
				? date.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)
				: "never";
		}

		/// <summary>
		/// Per listed role, how many accounts are assigned and how many of those currently
		/// have issues - two grouped counts in one round trip.
		/// </summary>
		internal static Dictionary<int, (int Assigned, int WithIssues)> GetAssignedUserStatistics(
			EnterpriseServerContext db, List<int> userRoleIds)
		{
			// An empty id list returns at once, without a query.
			if (userRoleIds.Count == 0)
				return new Dictionary<int, (int Assigned, int WithIssues)>();

			var rows = db.UserRoleAssignments.AsNoTracking()
				.Where(a => userRoleIds.Contains(a.UserRoleId))
				.GroupBy(a => a.UserRoleId)
				.Select(g => new
				{
					UserRoleId = g.Key,
					Assigned = g.Count(),
					WithIssues = g.Count(a => a.Account.UserRoleComplianceStatus != null
						&& a.Account.UserRoleComplianceStatus.IssueCount > 0)
				})
				.ToList();

			return rows.ToDictionary(x => x.UserRoleId, x => (x.Assigned, x.WithIssues));
		}

		/// <summary>The status key of one template push of a user.</summary>
		internal static String PushStatusKey(int userId, String pushId) =>
			$"UserRoles.TemplatePush|{userId}|{pushId}";

		/// <summary>The key of the push running for the user, template and preview mode.</summary>
		internal static String RunningPushKey(int userId, int templateId, bool preview) =>
			$"UserRoles.TemplatePushRunning|{userId}|{templateId}|{preview}";

		/// <summary>The trimmed text cut to <paramref name="maxLength"/>, null when blank.</summary>
		internal static String Truncate(String text, int maxLength)
		{
			if (String.IsNullOrWhiteSpace(text))
				return null;

			String trimmed = text.Trim();
			return trimmed.Length > maxLength ? trimmed.Substring(0, maxLength) : trimmed;
		}

		internal static Exception MapDuplicateKey(DbUpdateException ex)
		{
			if (!IsDuplicateKey(ex))
				return null;
			// The index name sits in the SQL message text of the inner exception; unmatched
			// duplicates return null so the caller can rethrow the original.
			return MapDuplicateKeyMessage(ex.InnerException?.Message);
		}

		/// <summary>
		/// The same mapping from the SQL error text itself, for branches that build an
		/// entity set and save outside the API's generic wrapper.
		/// </summary>
		internal static Exception MapDuplicateKeyMessage(String text)
		{
			text ??= String.Empty;
			if (text.Contains("UX_UserRoles_OrgItemId_TemplateId", StringComparison.OrdinalIgnoreCase))
				return BusinessErrorCodes.Exception(-5318);
			if (text.Contains("UX_UserRoles_OrgItemId_Name", StringComparison.OrdinalIgnoreCase) ||
			    text.Contains("UX_UserRoles_OwnerUserId_Name", StringComparison.OrdinalIgnoreCase))
				return BusinessErrorCodes.Exception(-5315);
			return null;
		}

		/// <summary>
		/// True when the save failed on a unique index or key (SQL errors 2601 and 2627).
		/// </summary>
		internal static bool IsDuplicateKey(DbUpdateException ex)
		{
			return ex.InnerException is SqlException
			{
				// 2601 is a duplicate row in a unique index and 2627 a unique constraint
				// violation.
				Number: 2601 or 2627
			};
		}

		internal static void FillAssignedUsersCount(
			EnterpriseServerContext db, IReadOnlyCollection<UserRoleDefinition> roles)
		{
			List<int> ids = roles.Select(r => r.Id).ToList();
			var counts = db.UserRoleAssignments.AsNoTracking()
				.Where(a => ids.Contains(a.UserRoleId))
				.GroupBy(a => a.UserRoleId)
				.ToDictionary(g => g.Key, g => g.Count());
			foreach (UserRoleDefinition role in roles)
				role.AssignedUsersCount = counts.TryGetValue(role.Id, out int count) ? count : 0;
		}

		/// <summary>
		/// Refuses a name that another User Role of the same organization and owner already has.
		/// </summary>
		internal static void EnsureUniqueName(
			EnterpriseServerContext db, int? itemId, int? ownerUserId, int roleId, String name)
		{
			String trimmed = (name ?? String.Empty).Trim();
			// The name is compared trimmed, and roleId excludes the role itself so an update can
			// keep its name. Case handling follows the database collation.
			if (db.UserRoles.Any(r => r.Id != roleId && r.OrgItemId == itemId
					&& r.OwnerUserId == ownerUserId && r.Name == trimmed))
				throw BusinessErrorCodes.Exception(-5315, $"A User Role named '{trimmed}' already exists.");
		}

		internal static void EnsureOrganizationItems(
			EnterpriseServerContext db, int itemId, UserRoleDefinition role)
		{
			void Demand(bool valid, String what)
			{
				if (!valid)
					throw BusinessErrorCodes.Exception(-5325,
						$"The selected {what} does not belong to this organization.");
			}

			// Distinct + exact count tolerate a duplicate id in a passed list.
			var rdsIds = (role.RdsCollectionIds ?? Array.Empty<Int32>()).Distinct().ToList();
			// The matching count must equal the number of distinct ids, so one foreign or unknown
			// id fails the whole set.
			Demand(rdsIds.Count == 0 || db.RDSCollections.Count(
				c => rdsIds.Contains(c.ID) && c.ItemID == itemId) == rdsIds.Count, "RDS collection");

			var appIds = (role.IntuneOrgApps ?? Array.Empty<Int32>()).Distinct().ToList();
			Demand(appIds.Count == 0 || db.IntuneAppsOrgs.Count(
				a => appIds.Contains(a.Id) && a.OrgItemId == itemId) == appIds.Count, "Intune app");

			var signatureIds = new[] { role.EmailSignatureId, role.ReplySignatureId }
				.Where(i => i is > 0).Select(i => i.Value).Distinct().ToList();
			Demand(signatureIds.Count == 0 || db.EmailSignatures.Count(
				s => signatureIds.Contains(s.ID) && s.ItemID == itemId) == signatureIds.Count, "email signature");

			Demand(role.DeclaimerId is not > 0 || db.ExchangeDisclaimers.Any(
				d => d.ExchangeDisclaimerId == role.DeclaimerId && d.ItemID == itemId), "disclaimer");

			Demand(role.LocationId is not > 0 || db.OrganizationLocations.Any(
				l => l.ItemId == itemId && l.Id == role.LocationId), "location");

			// The device profile uses its own error code, separate from the other organization
			// items.
			if (role.DeviceProfileOverride is > 0 && !db.WinAgentSettings.Any(
				    s => s.Id == role.DeviceProfileOverride && s.ItemId == itemId))
			{
				throw BusinessErrorCodes.Exception(-5324,
					$"Device Profile {role.DeviceProfileOverride} does not belong to organization {itemId}.");
			}
		}

		/// <summary>
		/// The accounts assigned to one role: all of them, and those whose account type is
		/// not 11.
		/// </summary>
		internal static (List<int> AccountIds, List<int> MailboxAccountIds) GetAssignedAccountIds(
			EnterpriseServerContext db, int userRoleId)
		{
			var rows = db.UserRoleAssignments.AsNoTracking()
				.Where(a => a.UserRoleId == userRoleId)
				.Select(a => new { a.AccountId, a.Account.AccountType })
				.ToList();
			// Both lists come from one query; the second leaves out accounts of type 11.
			return (rows.Select(r => r.AccountId).ToList(),
				rows.Where(r => r.AccountType != 11)
					.Select(r => r.AccountId).ToList());
		}

		/// <summary>
		/// The roles with all their setting collections, loaded as a split query.
		/// </summary>
		internal static IQueryable<UserRolesEntity> WithSettings(IQueryable<UserRolesEntity> query)
		{
			// A split query keeps the eleven collection includes from multiplying into one large
			// joined result.
			return query
				.Include(r => r.UserRoleSendOnBehalfUsers)
				.Include(r => r.UserRoleSendAsUsers)
				.Include(r => r.UserRoleFullAccessUsers)
				.Include(r => r.UserRoleIntuneAppsOrgs)
				.Include(r => r.UserRoleLicenses)
				.Include(r => r.UserRoleSharePointPermissions)
				.Include(r => r.UserRoleShareFolders)
				.Include(r => r.UserRoleRdsCollections)
				.Include(r => r.UserRoleMicrosoft365Groups)
				.Include(r => r.UserRoleGroups)
				.Include(r => r.UserRoleDLists)
				.AsSplitQuery();
		}

		internal static String DescribeMatchConditions(UserRoleDefinition role)
		{
			var conditions = new List<String>();
			if (!String.IsNullOrWhiteSpace(role.JobTitle))
				conditions.Add("Job Title = " + role.JobTitle.Trim());
			if (!String.IsNullOrWhiteSpace(role.Department))
				conditions.Add("Department = " + role.Department.Trim());
			if (role.LocationId.HasValue)
				conditions.Add("Location = " + role.LocationId.Value.ToString(CultureInfo.InvariantCulture));

			return conditions.Count == 0 ? null : String.Join(", ", conditions);
		}

		internal static String DescribeConditions(UserRoleDefinition role)
		{
			var conditions = new List<String>();
			if (!String.IsNullOrWhiteSpace(role.JobTitle))
				conditions.Add($"Job Title '{role.JobTitle.Trim()}'");
			if (!String.IsNullOrWhiteSpace(role.Department))
				conditions.Add($"Department '{role.Department.Trim()}'");
			if (role.LocationId.HasValue)
				conditions.Add($"Location {role.LocationId.Value.ToString(CultureInfo.InvariantCulture)}");

			return conditions.Count == 0 ? "no conditions (assigned by hand)" : String.Join(", ", conditions);
		}

		/// <summary>
		/// A serializable transaction when the database is relational, null otherwise.
		/// </summary>
		internal static IDbContextTransaction BeginSerializable(EnterpriseServerContext db)
		{
			// Providers that are not relational, such as the in-memory one, get no transaction, so
			// callers must allow a null return.
			return db.Database.IsRelational()
				? db.Database.BeginTransaction(IsolationLevel.Serializable)
				: null;
		}

		/// <summary>The letters of the value only, in lower case.</summary>
		internal static String Letters(String value)
		{
			return new String((value ?? String.Empty).Where(Char.IsLetter).ToArray()).ToLowerInvariant();
		}
	}
}
