/*
 * Builds a notification for one organization by picking that organization's entries out of the
 * missing Office 365 and missing AD user lists and counting them.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	public static class MissingO365UserNotificationLetterExtension
	{
		public static Models.MissingO365UserNotificationLetter GetModel(UserInfoInternal user, InactiveOrganizationUsers organizationData, System.Collections.Generic.List<InactiveOrganizationUsers> missingO365Users, System.Collections.Generic.List<InactiveOrganizationUsers> missingADUsers)
		{
			Models.MissingO365UserNotificationLetter model = new MissingO365UserNotificationLetter();

			model.User = user;

			// Entries are matched on OrganizationId and the first match wins; with no match an
			// empty list is used, so the count below is 0.
			List<OrganizationUserExtra> missingO365UsersList = missingO365Users.FirstOrDefault(m => m.OrganizationId == organizationData.OrganizationId)?.InactiveUsers ?? new List<OrganizationUserExtra>();

			List<OrganizationUserExtra> missingADUsersList = missingADUsers.FirstOrDefault(m => m.OrganizationId == organizationData.OrganizationId)?.InactiveUsers ?? new List<OrganizationUserExtra>();

			model.OrganizationName = organizationData.OrganizationName;
			model.MissingUsers = missingO365UsersList;
			model.MissingADUsers = missingADUsersList;
			model.MissingAADUsersCount = missingO365UsersList.Count;
			model.MissingADUsersCount = missingADUsersList.Count;

			return model; 
		}
	}
}
