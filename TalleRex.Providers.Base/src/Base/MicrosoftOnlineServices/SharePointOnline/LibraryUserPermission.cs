/*
 * One SharePoint permission entry for a user, or for a group with nested members. It holds the
 * entry's login name, an optional linked account, its permission levels and shortcut-sync state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline
{
	public class LibraryUserPermission
	{
        /// <summary>
        /// Login-name prefixes that mark tenant groups and Microsoft 365 groups, for callers that
        /// test or build group claim names.
        /// </summary>
        public const string GroupIdPrefix = "c:0t.c|tenant|";
		public const string Microsoft365GroupIdPrefix = "c:0o.c|federateddirectoryclaimprovider|";
		public string SharePointLoginName { get; set; }
		public ExchangeAccount User { get; set; }
		/// <summary>
		/// Falls back to the SharePoint login name when there is no linked account or it has no
		/// UPN.
		/// </summary>
		public string UserPrincipalName =>
			User?.UserPrincipalName ?? SharePointLoginName;

		public List<RoleDefinition> PermissionLevels { get; set; }

		/// <summary>
		/// Builds " Read, Full Control" from [Read, FullControl]: each item adds " name,", and the
		/// last comma is trimmed. The leading space stays. An empty list gives "", and
		/// PermissionLevels must be non-null.
		/// </summary>
		public string PermissionLevelsStr => PermissionLevels.Aggregate("", (s, definition) => s + " " + definition.GetName() + ",").TrimEnd(',');
		public MemberType MemberType { get; set; }
		public LibraryUserPermission[] Members { get; set; }
        public LibraryUserPermission()
        {
            // Entries default to a single user. Callers change MemberType for groups.
            this.MemberType = MemberType.User;
        }

		public bool ShortcutOverrideEnabled { get; set;}

		public string OverridenShortcutName { get; set; }

		public int? ShortcutSyncStatus { get; set; }
		public string ShortcutSyncMessage { get; set; }
		public DateTime? ShortcutSyncDate { get; set; }

		/// <summary>The shortcut sync's name for the group's members.</summary>
		public LibraryUserPermission[] Users => Members;
	}
}
