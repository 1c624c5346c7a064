using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Users;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
	using TalleRex.EnterpriseServer.Base.Common;
	using TalleRex.EnterpriseServer.Code.Common;
	using TalleRex.Providers.Base.HostedSolution;
	using Newtonsoft.Json;
	using global::System.Collections.Generic;
	using global::System.Linq;
	using global::System.Net.Http;
	using global::System.Net.Http.Headers;

	/// <summary>
	/// Mailchimp list member sync and its report.
	/// </summary>
	public interface IMailchimpController : TalleRex.EnterpriseServer.Base.Common.IController
	{
		// Mailchimp members sync; listIds holds the list ids.
		List<MailchimpSyncResultItem> SyncMailchimpMembers(int userId, string[] listIds);
		/// <summary>
		/// Microsoft 365 resource groups of the given user.
		/// </summary>
		O365ResourceGroups[] GetUserO365ResourceGroups(int accountId, int itemId);
		/// <summary>
		/// Emails the sync results for one list to the given address.
		/// </summary>
		void SendMailchimpSyncReport(UserInfo user, IEnumerable<MailchimpSyncResultItem> reportItems, string email, string listName, string listId);
	}
	#region Mailchimp Types
	public enum SubscriberStatus
	{
		// A subscriber that is part of a list and has opted to receive campaigns (and automations) from the list.
		Subscribed,
		// A formerly-subscribed member who has opted out of a list.
		Unsubscribed,
		// A "Cleaned" status means the member has been identified as undeliverable.
		Cleaned,
		// A Pending member has not confirmed the subscription.
		Pending,
		// A "Transactional" member has not subscribed to the list.
		Transactional

	}
	/// <summary>
	/// Types of a Mailchimp merge field.
	/// </summary>
	public enum MergeFieldType
	{
		Text,
		Number,
		Address,
		Phone,
		Date,
		Url,
		Imageurl,
		Radio,
		Dropdown,
		Birthday,
		Zip
	}
	#endregion
}
