/*
 * Builds the admin letter that lists missing users for every organization, in two groups. The
 * first group comes from the O365 list and the second from the AD list. Each organization gets its
 * users sorted by display name and a user count. Groups are sorted by organization name, and
 * organizations with no missing users are removed.
 */
namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
	using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
	using TalleRex.CoreEnterpriseServer.Base.Users;
	using System.Collections.Generic;
	using System.Linq;

	public class MissingO365UserAdminNotificationLetterExtension
	{
		public static MissingO365UserAdminNotificationLetter GetModel(UserInfoInternal user, List<InactiveOrganizationUsers> missingO365Users, List<InactiveOrganizationUsers> missingADUsers)
		{
			return new MissingO365UserAdminNotificationLetter()
				{
					User = user,
					MissingUsers = missingO365Users.Select(u => new MissingUserItem()
					{
						InactiveUsers = u.InactiveUsers.OrderBy(u1 => u1.DisplayName),
						OrganizationName = u.OrganizationName,
                        UsersCount = u.InactiveUsers.Count
					})
					.OrderBy(item => item.OrganizationName)
					.Where(o => o.InactiveUsers.Count() != 0)
					.ToList(),
					MissingADUsers = missingADUsers.Select(u => new MissingUserItem()
					{
						InactiveUsers = u.InactiveUsers.OrderBy(u1 => u1.DisplayName),
						OrganizationName = u.OrganizationName,
                        UsersCount = u.InactiveUsers.Count
					})
					.OrderBy(item => item.OrganizationName)
					.Where(o => o.InactiveUsers.Count() != 0)
					.ToList()
				};
		}
	}
}
