/*
 * Manages Azure AD guest users for one organization item through the Microsoft Online service
 * resolved from itemId. It lists guests with filtering, sorting and paging, and it invites, reads
 * and removes them. Optional expiration times are kept in the local GuestUsersExpiration table,
 * keyed by the guest's object id. Invite and UpdateGuestUserExpirationTime write these rows,
 * GetGuestUser reads them back, and RemoveGuestUser deletes them after the remote removal.
 * RemoveExpiredAzureGuestUsers walks rows whose time has passed, removes each guest through
 * RemoveGuestUser, and returns report items that SendRemoveExpiredAzureGuestUsersReport can mail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer
{
	public class GuestUsersController : Singleton<GuestUsersController>
	{
		/// <summary>
		/// Fetches the full guest list from the service on every call, then filters, sorts and
		/// pages it in memory. For example, startRow 20 and maximumRows 10 with 45 filtered users
		/// returns users 21 to 30 and RecordsCount 45.
		/// </summary>
		public GuestUsersPaged GetGuestUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			GuestUsersPaged output = new GuestUsersPaged();
			try
			{
				List<GuestUser> users = GetGuestUsers(itemId).ToList();
				List<GuestUser> filteredUsers = FilterGuestUsers(users, filterColumn, filterValue).ToList();
				GuestUser[] usersPage = SortGuestUsers(filteredUsers.AsQueryable(), sortColumn)
					.Skip(startRow)
					.Take(maximumRows)
					.ToArray();

				output.GuestUsersPage = usersPage.ToArray();
				// RecordsCount is the size of the filtered list, so the total reported to the
				// pager follows the applied filter.
				output.RecordsCount = filteredUsers.Count;
			}
			catch (Exception ex)
			{
				// On failure a task is opened so the error can be written and completed through
				// it, then the exception is rethrown to the caller.
				TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplates");
				AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
				throw;
			}

			return output;
		}

		/// <summary>
		/// The column name is compared case-insensitively, but the value match is a case-sensitive
		/// substring test on the chosen property. An empty column, an empty value or an unknown
		/// column returns the list unfiltered.
		/// </summary>
		private IEnumerable<GuestUser> FilterGuestUsers(IEnumerable<GuestUser> users, string filterColumn, string filterValue)
		{
			if (string.IsNullOrEmpty(filterColumn) || string.IsNullOrEmpty(filterValue))
				return users;

			switch (filterColumn.ToLower())
			{
				case "displayname":
					return users.Where(t => t.DisplayName.Contains(filterValue));
				case "signinname":
					return users.Where(t => t.SignInName.Contains(filterValue));
				default:
					return users;
			}
		}

		/// <summary>
		/// Accepts a column name optionally followed by " DESC". For example, "SignInName DESC"
		/// sets isDescWay, is stripped to "SignInName", and sorts by SignInName descending. An
		/// empty or unknown column falls back to ascending DisplayName.
		/// </summary>
		private IEnumerable<GuestUser> SortGuestUsers(IEnumerable<GuestUser> users, string sortColumnWithWay)
		{
			if (string.IsNullOrEmpty(sortColumnWithWay))
				return users.OrderBy(t => t.DisplayName);

			string sortColumn = sortColumnWithWay;
			bool isDescWay = sortColumn.EndsWith("DESC");
			if (isDescWay)
				sortColumn = Regex.Replace(sortColumn, " DESC$", "");

			switch (sortColumn.ToLower())
			{
				case "displayname":
					return !isDescWay
						? users.OrderBy(t => t.DisplayName)
						: users.OrderByDescending(t => t.DisplayName);
				case "signinname":
					return !isDescWay
						? users.OrderBy(t => t.SignInName)
						: users.OrderByDescending(t => t.SignInName);
				default:
					return users.OrderBy(t => t.DisplayName);
			}
		}

		/// <summary>
		/// Every remote call in this class needs both the per-item service and its O365 settings,
		/// resolved together here.
		/// </summary>
		private IEnumerable<GuestUser> GetGuestUsers(int itemId)
		{
			OrganizationO365Settings settings;
			var service = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out settings, itemId);

			return service.GetGuestUsers(settings);
		}

		/// <summary>
		/// Removes the guest from Azure first and only then deletes its local expiration row, so an
		/// exception from the remote call leaves the row in place.
		/// </summary>
		public void RemoveGuestUser(int itemId, string userPrincipalName, string objectId)
		{
			TaskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "RemoveGuestUser", () =>
				{
					OrganizationO365Settings settings;
					var service = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out settings, itemId);

					service.RemoveGuestUser(settings, objectId);

					using (var context = new EnterpriseServerContext())
					{
						// objectId must parse as a GUID, since new Guid throws on any other
						// string; only the first matching row is taken.
						var expiration = context.GuestUsersExpiration.FirstOrDefault(u => u.ObjectId == new Guid(objectId));
						if (expiration != null)
						{
							context.GuestUsersExpiration.Remove(expiration);
							context.SaveChanges();
						}
					}
				});
		}

		public GuestUser GetGuestUser(int itemId, string objectId)
		{
			OrganizationO365Settings settings;
			var service = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out settings, itemId);
			var result = service.GetGuestUser(settings, objectId);

			using (var context = new EnterpriseServerContext())
			{
				var guestUserExpiration = context.GuestUsersExpiration.FirstOrDefault(u => u.ObjectId == new Guid(objectId));
				// ExpirationTime stays null when no row exists, meaning the guest has no expiry.
				result.ExpirationTime = guestUserExpiration?.ExpirationTime;
			}

			return result;
		}

		public void InviteGuestUser(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl)
		{
			TaskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "InviteGuestUser", () =>
			{
				OrganizationO365Settings settings;
				var service = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out settings, itemId);
				// A positive day count appends a notice to the invitation text and, once the
				// invite returns the new object id, stores an expiration row. Zero or negative
				// days skip both steps.
				if (expirationTimeInDays > 0)
					inviteMessage = $"{inviteMessage} \n(Your account will be expire in {expirationTimeInDays} days)";

				var objectId = service.InviteGuestUser(settings, emailAddress, inviteMessage, redirectUrl);

				if (expirationTimeInDays > 0)
				{
					using (var context = new EnterpriseServerContext())
					{
						// Expiry is local now plus the days, so an invite with 30 days is picked
						// up by RemoveExpiredAzureGuestUsers once DateTime.Now passes that point.
						context.GuestUsersExpiration.Add(new GuestUserExpiration
						{
							ExpirationTime = System.DateTime.Now.AddDays(expirationTimeInDays),
							ObjectId = new Guid(objectId),
							ItemId = itemId
						});
						context.SaveChanges();
					}
				}
			});
		}

		public void UpdateGuestUserExpirationTime(int itemId, string objectId, int expirationTimeInDays)
		{
			TaskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "InviteGuestUser", () =>
			{
				using (var context = new EnterpriseServerContext())
				{
					var guestUserExpiration = context.GuestUsersExpiration.FirstOrDefault(u => u.ObjectId == new Guid(objectId));
					// Zero clears the expiry by deleting any row. Any other value, negative
					// included, sets the expiry to now plus that many days and creates the row if
					// absent.
					if (expirationTimeInDays == 0)
					{
						if (guestUserExpiration != null)
							context.GuestUsersExpiration.Remove(guestUserExpiration);
					}
					else if (guestUserExpiration == null)
					{
						context.GuestUsersExpiration.Add(new GuestUserExpiration
						{
							ExpirationTime = System.DateTime.Now.AddDays(expirationTimeInDays),
							ObjectId = new Guid(objectId),
							ItemId = itemId
						});
					}
					else
					{
						guestUserExpiration.ExpirationTime = System.DateTime.Now.AddDays(expirationTimeInDays);
					}
					context.SaveChanges();
				}
			});
		}

		#region Users cleanup

		/// <summary>
		/// Reads every expiration row already past DateTime.Now and tries to remove each guest. One
		/// report item is recorded per row, whether removal succeeds or fails.
		/// </summary>
		public List<RemoveExpiredGuestUsersReportItem> RemoveExpiredAzureGuestUsers()
		{
			var reportItems = new List<RemoveExpiredGuestUsersReportItem>();
			TaskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "RemoveExpiredAzureGuestUsers", () =>
			{
				using (var context = new EnterpriseServerContext())
				{
					var guestUsersExpirationList = context.GuestUsersExpiration.Where(e => e.ExpirationTime < DateTime.Now).ToList();
					if (guestUsersExpirationList.Any())
					{
						foreach (var expiration in guestUsersExpirationList)
						{
							// The outer try covers fetching the guest data and organization. If
							// that fails, the report item carries only the stored object id and
							// expiry, with an empty Organization.
							try
							{
								OrganizationO365Settings settings;
								var service = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out settings, expiration.ItemId);
								var guestUser = service.GetGuestUser(settings, expiration.ObjectId.ToString("D"));
								guestUser.ExpirationTime = expiration.ExpirationTime;
								var organization = OrganizationController.GetOrganization(expiration.ItemId, false);
								try
								{
									// RemoveGuestUser deletes the expiration row through its own
									// context, not the one holding this loop's list, so the list
									// being iterated is not changed.
									this.RemoveGuestUser(expiration.ItemId, guestUser.UserPrincipalName, expiration.ObjectId.ToString("D"));
									TaskManager.Write($"Azure Guest user is removed '{guestUser.EmailAddress}' success.");
									reportItems.Add(new RemoveExpiredGuestUsersReportItem(guestUser, null, organization));
								}
								catch (Exception e)
								{
									reportItems.Add(new RemoveExpiredGuestUsersReportItem(guestUser, e.Message, organization));
									TaskManager.WriteError(e, $"Azure Guest user '{guestUser.EmailAddress}' removing is failed.");
								}
							}
							catch (Exception e)
							{
								var guestUser = new GuestUser { ObjectId = expiration.ObjectId, ExpirationTime = expiration.ExpirationTime };
								reportItems.Add(new RemoveExpiredGuestUsersReportItem(guestUser, $"Can not request Guest User Data. {e.Message}", new Providers.HostedSolution.Organization()));
								TaskManager.WriteError(e);
							}
						}
					}
				}
			});

			return reportItems;
		}

		/// <summary>
		/// Mails the cleanup report using the user's "AzureRemoveExpiredGuestUsersLetter" template.
		/// It picks the HTML or text body by the user's HtmlMail setting and fills both subject and
		/// body from the report items.
		/// </summary>
		public void SendRemoveExpiredAzureGuestUsersReport(UserInfo user, IEnumerable<RemoveExpiredGuestUsersReportItem> reportItems, string email)
		{
			var template = UserController.GetMailTemplate(user.UserId, "AzureRemoveExpiredGuestUsersLetter");
			string from = template.From;
			string cc = template.CC;
			var priority = template.Priority;
			string subject = template.Subject;
			string body = user.HtmlMail ? template.HtmlBody : template.TextBody;
			var formModel = new RemoveExpiredGuestUsersLetter
			{
				LogItems = reportItems.ToArray()
			};

			body = PackageController.EvaluateTemplate(body, formModel.GetTemplateHashtable());
			subject = PackageController.EvaluateTemplate(subject, formModel.GetTemplateHashtable());

			// A null or empty email falls back to the user's own address.
			var mailTo = String.IsNullOrEmpty(email) ? user.Email : email;
			TaskManager.WriteParameter("to", mailTo);
			TaskManager.WriteParameter("subject", subject);

			MailHelper.SendMessage(from, mailTo, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail);
		}

		#endregion
	}
}
