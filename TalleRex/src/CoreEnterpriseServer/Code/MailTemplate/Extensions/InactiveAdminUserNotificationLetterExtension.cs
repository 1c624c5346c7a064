/*
 * Builds the admin digest of inactive users across organizations. Each organization's users are
 * split twice by the exclusion flag, through
 * InactiveUserNotificationLetterExtension.GetInactiveUserList. This gives a reported group and an
 * excluded group, each sorted by organization name.
 */
namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
	using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
	using TalleRex.CoreEnterpriseServer.Base.Users;
	using System.Collections.Generic;
	using System.Linq;

	public static class InactiveAdminUserNotificationLetterExtension
	{
		public static InactiveAdminUserNotificationLetter GetModel(List<InactiveOrganizationUsers> inactiveOrganizationUsers)
		{
			// Organizations whose filtered list has no entries are dropped. Count() runs the inner
			// filter to decide this, so an organization can appear in one group and not the other.
			var inactiveUsers = inactiveOrganizationUsers.Select(u => new Base.MailTemplate.Models.InactiveUser()
				{
					InactiveUsers = InactiveUserNotificationLetterExtension.GetInactiveUserList(u.InactiveUsers),
					OrganizationName = u.OrganizationName
				})
				.OrderBy(item => item.OrganizationName)
				.Where(o => o.InactiveUsers.Count() != 0)
				.ToList();

			// Same projection with excluded: true, which keeps only users flagged
			// ExcludedFromIUReport.
			var excludedUsers = inactiveOrganizationUsers.Select(u => new Base.MailTemplate.Models.InactiveUser()
				{
					InactiveUsers = InactiveUserNotificationLetterExtension.GetInactiveUserList(u.InactiveUsers, excluded: true),
					OrganizationName = u.OrganizationName
				})
				.OrderBy(item => item.OrganizationName)
				.Where(o => o.InactiveUsers.Count() != 0)
				.ToList();
			
			return new InactiveAdminUserNotificationLetter()
			{
				InactiveUsers = inactiveUsers,
				ExcludedUsers= excludedUsers
			};
		}
	}
}
