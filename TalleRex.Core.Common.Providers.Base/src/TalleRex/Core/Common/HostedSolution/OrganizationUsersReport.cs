/*
 * Defines data holders for organization user reports, with no logic beyond a copy constructor.
 * OrganizationUsersReport pairs an organization id and base statistics with
 * OrganizationUsersReportData. That data collects extended user records, per-key dictionaries of
 * mailbox statistics, mailbox usage and OneDrive info, folder statistics, email security data and
 * strong authentication records. OrganizationUserExtra adds storage, login, location and folder
 * fields on top of OrganizationUser.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.Core.Common.HostedSolution
{
	/// <summary>
	/// Holds one page of users; RecordsCount is set separately from PageUsers, so it need not equal
	/// the page's length.
	/// </summary>
	[Attributes.AutoDataContract]
	public class OrganizationUsersPaged
	{
		public int RecordsCount { get; set; }
		public OrganizationUser[] PageUsers { get; set; }
	}

	public class OrganizationUsersReport
	{
		public int OrganizationId { get; set; }
		public BaseStatistics BaseStatistics { get; set; }
		public OrganizationUsersReportData ReportData { get; set; }
	}

	public class OrganizationUsersReportData
	{
		public OrganizationUserExtra[] Users { get; set; }
		public OrganizationUserExtra[] UsersWithLastLoginTimeAD { get; set; }
		public Dictionary<string, ExchangeOnlineMailboxStatistics> OnlineMailboxStatistics { get; set; }
		public Dictionary<string, ExchangeOnlineMailboxUsage> OnlineMailboxUsages { get; set; }
		public Dictionary<string, MicrosoftOnlineServices.Office365.O365OneDriveInfo> OneDrivesInfo { get; set; }
		public OrganizationFoldersStatisticReportData OrganizationFoldersStatistic { get; set; }
		public List<Providers.Base.EmailSecurity.EmailSecurityMailboxData> EmailSecurityData { get; set; }
		public Providers.Base.MicrosoftOnlineServices.AzureAD.UserStrongAuthentication[] UserStrongAuthentications { get; set; }
	}
    
    [Attributes.AutoDataContract]
	public class OrganizationUserExtra : OrganizationUser
	{
		public OrganizationUserExtra()
		{
		}

		/// <summary>
		/// Passes the given user to the base constructor; the extra fields declared here keep their
		/// defaults until set.
		/// </summary>
		public OrganizationUserExtra(OrganizationUser user) : base(user)
		{
		}

		public string ServiceLevelName { get; set; }
		public DateTime LastLoginTime { get; set; }
		public DateTime PasswordLastSet { get; set; }

		public int StorageUsage { get; set; }
		public int ArchiveMailStorageUsage { get; set; }
		public int LitigationMailStorageUsage { get; set; }

		public string LocationName { get; set; }

		public string SharedFoldersReadonlyAccess { get; set; }
		public string SharedFoldersReadwriteAccess { get; set; }

		public string PersonalFolder { get; set; }
		public string PersonalFolderAllocatedSpace { get; set; }
		public string PersonalFolderUsedSpace { get; set; }

		public bool IsHasSharedFolders { get; set; }

		public bool LocationExcludeFromManagerRequirement { get; set; }
	}

	public class OrganizationUserWhenChanged : OrganizationUser
	{
		/// <summary>
		/// Null when no change time is set.
		/// </summary>
		public DateTime? WhenChanged { get; set; }
	}
}
