/*
 * Builds one organization's missing-user letter. It picks that organization's entries from the
 * O365-missing and AD-missing lists by OrganizationId. Either list may have no entry for it, and
 * then an empty list and a count of 0 are used.
 */
namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
	using TalleRex.Core.Common.HostedSolution;
	using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
	using TalleRex.CoreEnterpriseServer.Base.Users;
	using System.Collections.Generic;
	using System.Linq;

	public static class MissingO365UserNotificationLetterExtension
	{
		public static MissingO365UserNotificationLetter GetModel(UserInfoInternal user, InactiveOrganizationUsers organizationData, List<InactiveOrganizationUsers> missingO365Users,
			List<InactiveOrganizationUsers> missingADUsers)
		{
			var model = new MissingO365UserNotificationLetter()
				{
					User = user
				};

			// FirstOrDefault takes only the first entry with a matching id. The ?? swaps a missing
			// entry for an empty list, so the model's list and count are never null.
			var missingUsers = missingO365Users.FirstOrDefault(m => m.OrganizationId == organizationData.OrganizationId)?.InactiveUsers
				?? new List<OrganizationUserExtra>();
			var missingADUserList = missingADUsers.FirstOrDefault(m => m.OrganizationId == organizationData.OrganizationId)?.InactiveUsers
				?? new List<OrganizationUserExtra>();
			model.OrganizationName = organizationData.OrganizationName;
			model.MissingUsers = missingUsers;
			model.MissingADUsers = missingADUserList;
            // The AAD count is taken from the O365 list.
            model.MissingAADUsersCount = missingUsers.Count;
            model.MissingADUsersCount = missingADUserList.Count;
			return model;
		}
	}
}
