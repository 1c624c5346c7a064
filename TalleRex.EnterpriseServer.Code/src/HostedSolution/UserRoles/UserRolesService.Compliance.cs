using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	/// <summary>What a requirement holds, so each one can be fixed separately.</summary>
	internal sealed class Requirement
	{
		public string Key { get; init; } = string.Empty;
		public UserRoleSettingKind Kind { get; init; }
		public string Target { get; init; } = string.Empty;
		public string? Field { get; init; }

		/// <summary>
		/// Several roles can share one requirement, so the names and IDs list every role that asked
		/// for it.
		/// </summary>
		public List<string> RoleNames { get; } = [];

		public List<int> RoleIds { get; } = [];

		/// <summary>The roles for a conflict, each with its own value</summary>
		public List<UserRoleConflictValue> ConflictValues { get; init; } = [];

		// Mailbox permissions

		/// <summary>The folders a permission applies to</summary>
		public List<string> Folders { get; init; } = [];

		// SharePoint list permissions

		public SiteListPermission SiteList { get; init; }

		// Single values

		/// <summary>What the value must be</summary>
		public string? Expected { get; init; }

		/// <summary>
		/// A conflict is when roles ask for different values; ConflictValues then holds each role's
		/// value and Expected is not used.
		/// </summary>
		public bool IsConflict { get; init; }
	}

	/// <summary>What the service computed about a user, so the same membership isn't read twice.</summary>
	internal sealed class ComplianceContext
	{
		/// <summary>
		/// Read once for the organization and shared by every user checked in this pass.
		/// </summary>
		public Names Names;

		public int ItemId { get; init; }
		public bool OrganizationMode { get; init; }
		public bool IsReadOnly { get; init; }
		public CancellationToken CancellationToken { get; init; }

		public Dictionary<int, UserRoleDefinition> Roles { get; init; } = [];

		// One lookup per key, an exception included
		public readonly Dictionary<string, object?> Cache = new(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Keys of failures already logged, so one failure is reported once however many times it
		/// is read from the cache.
		/// </summary>
		public readonly HashSet<string> LoggedFailures = new(StringComparer.OrdinalIgnoreCase);

		public readonly Dictionary<string, UserRoleDefinitionWarning> RoleWarnings = new(StringComparer.OrdinalIgnoreCase);

		/// <summary>The reads a fix writes to</summary>
		private static readonly string[] MembershipReadPrefixes =
			["security-group-members|", "distribution-list-members|", "m365-group-members|", "folder-permissions|", "list-permissions|"];

		/// <summary>Drops the cached membership reads, so they are read again after a change</summary>
		public void InvalidateMembershipReads()
		{
			// The matching keys are copied with ToList first, since removing from a dictionary
			// while enumerating its keys throws.
			foreach (var key in Cache.Keys.Where(k => MembershipReadPrefixes.Any(p => k.StartsWith(p, StringComparison.OrdinalIgnoreCase))).ToList())
			{
				Cache.Remove(key);
			}
		}
	}

	/// <summary>A read that failed, cached so it isn't repeated.</summary>
	internal sealed class CachedFailure(ExceptionDispatchInfo error)
	{
		/// <summary>
		/// Keeping the dispatch info lets the original exception be rethrown with its first stack
		/// trace on every cache hit.
		/// </summary>
		public ExceptionDispatchInfo Error { get; } = error;
	}

	/// <summary>
	/// The names a definition refers to, read once for the organization.
	/// </summary>
	internal sealed class Names
	{
		public Dictionary<string, string> Offers { get; init; } = new(StringComparer.OrdinalIgnoreCase);
		public Dictionary<int, string> ServiceLevels { get; init; } = [];
		public Dictionary<int, string> RdsCollections { get; init; } = [];
		public Dictionary<int, string> IntuneApps { get; init; } = [];
		public Dictionary<int, string> Signatures { get; init; } = [];
		public Dictionary<int, string> Disclaimers { get; init; } = [];

		/// <summary>SKU part number → the SKUs it upgrades to</summary>
		public Dictionary<string, HashSet<string>> LicenseUpgrades { get; init; } = new(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>What was read about one user</summary>
	internal sealed class UserState
	{
		public int ItemId { get; init; }
		public OrganizationUser Account { get; init; } = null!;

		/// <summary>Whether the user has a mailbox</summary>
		public bool HasMailbox => !string.IsNullOrWhiteSpace(Account.PrimaryEmailAddress);

		// Local, read once and reused
		public HashSet<string>? SecurityGroupNames;
		public HashSet<string>? OnlineDistributionListEmails;
		public HashSet<string>? OnPremDistributionListNames;
		public HashSet<int>? RdsCollectionIds;
		public HashSet<int>? IntuneAppIds;
		public HashSet<string>? LicenseOffers;

		// Exchange, read once and reused
		public EmailSignatureSettings? Signatures;
		public int? DisclaimerId;
		public bool? BlockingExclude;
		public bool? PasswordNeverExpires;
		public List<string>? FullAccessUsers;
		public List<string>? SendAsUsers;
		public List<string>? SendOnBehalfIdentities;
		public ExchangeOnlineMailboxDelegation? Delegation;

		// Microsoft 365
		public DateTime? CreatedDate;
	}

	/// <summary>
	/// What a requirement found about one person, and what it may do about it.
	/// </summary>
	internal sealed class Evaluation
	{
		/// <summary>Whether the person had it</summary>
		public bool? Present { get; set; }

		/// <summary>What it was, for a value setting</summary>
		public string? Actual { get; set; }

		/// <summary>Why it can only be reported, never corrected; null if it can</summary>
		public string? CannotFixReason { get; set; }

		/// <summary>False when it could be corrected, but isn't safe to</summary>
		public bool CanFix { get; set; } = true;

		/// <summary>True when it's assigned elsewhere, rather than directly.</summary>
		public bool Inherited { get; set; }

		/// <summary>A problem with the definition itself, rather than the user.</summary>
		public string? DefinitionProblem { get; set; }

		/// <summary>True when an add or remove is waiting</summary>
		public bool Pending { get; set; }
	}

	/// <summary>
	/// A definition naming something that doesn't exist.
	/// </summary>
	internal sealed class MissingReferenceException(string message) : InvalidOperationException(message);

	/// <summary>
	/// What Fix was asked for, after the preflight.
	/// </summary>
	internal sealed record FixSelection(List<Requirement> ToFix, List<string> NotFixed, List<string> Skipped);

	/// <summary>
	/// A fix that failed partway, having already changed something.
	/// </summary>
	internal sealed class UserRoleApplyException(string message, Exception? inner = null) : Exception(message, inner);
}
