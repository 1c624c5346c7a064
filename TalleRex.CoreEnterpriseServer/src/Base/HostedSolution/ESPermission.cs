/*
 * Describes one permission entry with an account or group name, an access string, a display name,
 * optional numeric ids and a deleted flag. DisplayName, Account, Access and IsGroup go through
 * private fields, and the rest are auto-properties with no checks.
 */
namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
	using System.Collections.Generic;

	public class ESPermission
	{
		public List<string> GroupAccountList { get; set; }
		/// <summary>
		/// Nullable, so an entry with no group account id can be told apart from one whose id is
		/// zero.
		/// </summary>
		public int? GroupAccountId { get; set; }
		public string DisplayName
		{
			get
			{
				return displayName;
			}
			set
			{
				displayName = value;
			}
		}
		public string UserPrincipalName { get; set; }
		public int? UserAccointId { get; set; }
		private string displayName;
		private string account;
		private string access;
		private bool isGroup;
		public string Account
		{
			get
			{
				return account;
			}
			set
			{
				account = value;
			}
		}
		public string Access
		{
			get
			{
				return access;
			}
			set
			{
				access = value;
			}
		}
		public bool IsGroup
		{
			get
			{
				return isGroup;
			}
			set
			{
				isGroup = value;
			}
		}
		public bool IsAccountDeleted { get; set; }
	}
}
