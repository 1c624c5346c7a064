/*
 * Builds an admin notification listing missing Office 365 users and missing AD users, grouped per
 * organization, with each group sorted and counted.
 */
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	public class MissingO365UserAdminNotificationLetterExtension
	{
		public static Models.MissingO365UserAdminNotificationLetter GetModel(UserInfoInternal  user, System.Collections.Generic.List<InactiveOrganizationUsers> missingO365Users, System.Collections.Generic.List<InactiveOrganizationUsers> missingADUsers)
		{
			// Both lists get the same treatment: users inside an organization are sorted by
			// DisplayName, organizations by name, and organizations with no inactive users are
			// dropped. UsersCount is the organization's inactive user count.
			var model = new MissingO365UserAdminNotificationLetter
			{
				User = user,
				MissingUsers = missingO365Users.Select(u => new MissingUserItem
				{
					InactiveUsers = u.InactiveUsers.OrderBy(u1 => u1.DisplayName),
					OrganizationName = u.OrganizationName,
					UsersCount = u.InactiveUsers.Count()
				}).OrderBy(item => item.OrganizationName).Where(o => o.InactiveUsers.Count() != 0).ToList(),
				MissingADUsers = missingADUsers.Select(u => new MissingUserItem
				{
					InactiveUsers = u.InactiveUsers.OrderBy(u1 => u1.DisplayName),
					OrganizationName = u.OrganizationName,
					UsersCount = u.InactiveUsers.Count()
				}).OrderBy(item => item.OrganizationName).Where(o => o.InactiveUsers.Count() != 0).ToList()
			};

			return model;
		}
	}
}
