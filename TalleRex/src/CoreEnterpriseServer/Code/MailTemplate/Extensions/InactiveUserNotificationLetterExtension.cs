/*
 * Turns an organization's inactive-user data into display rows for a notification letter. Users
 * are split by their exclusion flag: unflagged users form the main list and flagged users the
 * excluded list. Each row's dates, flags and account type are turned into text by the private
 * Prepare helpers.
 */
namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
	using TalleRex.Core.Common.HostedSolution;
	using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
	using TalleRex.CoreEnterpriseServer.Base.Users;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public static class InactiveUserNotificationLetterExtension
	{
		public static InactiveUserNotificationLetter GetModel(InactiveOrganizationUsers inactiveOrganizationUser)
		{
			return new InactiveUserNotificationLetter()
				{
					OrganizationName = inactiveOrganizationUser.OrganizationName,
					InactiveUsers = GetInactiveUserList(inactiveOrganizationUser.InactiveUsers),
                    ExcludedUsers = GetInactiveUserList(inactiveOrganizationUser.InactiveUsers, excluded: true)
				};
		}

		/// <summary>
		/// The result is a deferred, sorted query, rerun each time it is enumerated. Rows are
		/// ordered by last name, then first name. With the default excluded = false, flagged users
		/// are left out. With true, only they remain.
		/// </summary>
		public static IEnumerable<InactiveUserItem> GetInactiveUserList(List<OrganizationUserExtra> users, bool excluded = false)
		{
			return users
				.Where(u => u.ExcludedFromIUReport == excluded)
				.Select(i => new InactiveUserItem()
				{
					LastName = i.LastName,
					FirstName = i.FirstName,
					Email = i.PrimaryEmailAddress,
					LastLogin = PrepareLastLoginView(i.LastLoginTime),
					PwdLastSet = PreparePwdLastSetView(i.PasswordLastSet),
					Disabled = PrepareDisabledView(i.Disabled),
					HasMailbox = PrepareHasMailboxView(i.AccountType),
					DisplayName = i.DisplayName
				})
				.OrderBy(item => item.LastName)
				.ThenBy(item => item.FirstName);
		}

		private static string PrepareLastLoginView(DateTime lastLogin)
		{
			// Any time at or before the cutoff, including default(DateTime), shows "Never". Later
			// values use the current culture's text format.
			if (lastLogin <= new DateTime(1950, 1, 1))
            {
				return "Never";
			}

			return lastLogin.ToString();
		}

		private static string PreparePwdLastSetView(DateTime pwdLastSet)
		{
			// Only the exact default value counts as never set, unlike the cutoff rule for last
			// login.
			if (pwdLastSet == default)
			{
                return "Never";
            }

			return pwdLastSet.ToString();
		}

		private static string PrepareDisabledView(bool disabled)
		{
			if (disabled)
			{
				return "Yes";
			}

			return "No";
		}

		private static string PrepareHasMailboxView(ExchangeAccountType accountType)
		{
			// Every account type other than Mailbox shows "No".
			if (accountType == ExchangeAccountType.Mailbox)
			{
				return "Yes";
			}

			return "No";
		}
	}
}
