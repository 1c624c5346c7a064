/*
 * Sends a daily email telling users how their check-in change requests were decided. Each head
 * request id is a row with no TimeEntryPointId. For each one, request data is loaded inside an
 * OpenCryptoKey scope. When pjk.ResendAllApprovalsForTimeEntryPoint is set, the rows are rebuilt
 * from the approvers of the linked time entries; otherwise they are the head row plus its decided
 * children. The rows are grouped by account, and each group gets one letter listing its check-ins
 * with before and after hour totals. One database context and one mail template serve the whole
 * run.
 */
using DocumentFormat.OpenXml.Office2010.Excel;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService : ICheckInApprovalService
{
	/// <summary>
	/// The log line reads Length before the emptiness check, so a null array throws there. An empty
	/// array logs and returns before any template or database work.
	/// </summary>
	public async Task SendDailyApprovalResultForUserAsync(int[] headRequestIds)
	{
		pjh.Write($"SendDailyApprovalResultForUserAsync: Starting for {headRequestIds.Length} head request(s)");
		if (!headRequestIds.Any())
		{
			return;
		}
		// A missing template is an error, while a disabled one ends the run quietly. Both checks
		// run once, before the loop.
		var mailTemplate = pjc.GetMailTemplate(1, "DailyChangeRequestApprovalEmailForUser");
		if (mailTemplate == null)
		{
			throw new InvalidOperationException("Daily Change Request Approval Email For User template not found");
		}
		if (!mailTemplate.Enable)
		{
			pjh.Write("SendDailyApprovalResultForUserAsync: Mail template is disabled, exiting");
			return;
		}
		// The context is disposed asynchronously when the method ends, and every head request and
		// account group below shares it.
		await using var db = _dbContext.Create();
		foreach (int headRequestId in headRequestIds)
		{
			// Only rows without a TimeEntryPointId count as heads, so passing a child's id finds
			// nothing and that id is skipped.
			CheckInApprovalRequestsEntity headRequest = await db.CheckInApprovalRequests.FirstOrDefaultAsync(x => x.Id == headRequestId && x.TimeEntryPointId == null);
			if (headRequest == null)
			{
				continue;
			}
			// Decrypted user fields are only read inside this delegate, so both branches
			// materialize their rows before it returns.
			List<DecryptedChildRequestData> childRequests = db.OpenCryptoKey(() =>
			{
				List<DecryptedChildRequestData> result;
				if (pjk.ResendAllApprovalsForTimeEntryPoint)
				{
					List<DecryptedChildRequestData> list = new List<DecryptedChildRequestData>();
					// The filter needs TimeEntryPointId to have a value. The head row has none, so
					// the points come from the head row and its child requests.
					var timeEntries = from point in (from request in db.CheckInApprovalRequests.Include(r => r.TimeEntryPoint).ThenInclude(p => p.TimeEntryLinks)
							where (request.Id == headRequestId || request.ParentId == headRequestId) && request.TimeEntryPointId.HasValue
							select request.TimeEntryPoint).AsEnumerable()
						where point != null
						select point.TimeEntry into timeEntry
						orderby timeEntry.Date descending
						select timeEntry;
					// Each time entry yields a row for every pairing of its points with its
					// approvals, so an account can repeat here; the grouping below collapses the
					// repeats. First() throws if an approval's account has no decrypted user.
					var approvalRequests = (from timeEntry in timeEntries
						from entryPoint in timeEntry.TimeEntryPoints
						from approval in timeEntry.TimeEntryApprovals
						let accountId = approval.Account.Id
						let userId = approval.Account.UsersDecrypted.First().Id
						let request = new
						{
							IsApproveActivity = true,
							IsApproveDenied = false,
							AccountId = accountId,
							UserId = userId
						}
						select request).ToList();
					// For each account, its collected user ids go to
					// GetTimeAndExpenseApproversForAccount, and each approver returned becomes one
					// entry flagged as an approval.
					foreach (var item in approvalRequests.GroupBy(request => request.AccountId, (accountId, requestsForAccount) => new
					{
						AccountId = accountId,
						Approvers = pjl.GetTimeAndExpenseApproversForAccount(db, accountId, requestsForAccount.Select(request => request.UserId).ToList())
					}).ToList())
					{
						foreach (var approver in item.Approvers)
						{
							list.Add(new DecryptedChildRequestData
							{
								Id = int.MaxValue,
								AccountId = item.AccountId,
								UserId = approver.Id,
								UserEmail = approver.Email,
								UserFirstName = approver.FirstName,
								UserLastName = approver.LastName,
								IsApproveActivity = true,
								TimeEntryPoint = db.TimeEntryPoints.Include(x => x.TimeEntryLinks).AsNoTracking()
									.FirstOrDefault(x => x.Id == headRequestId)
							});
						}
					}
					result = list;
				}
				else
				{
					// Takes the head row plus children whose Status is exactly Approved or Denied,
					// so pending children are left out. AsEnumerable moves the projection into
					// memory so Decrypted can run per row.
					result = (from t in (from request in db.CheckInApprovalRequests.Include(r => r.UsersEncrypted).Include(r => r.TimeEntryPoint).ThenInclude(p => p.TimeEntryLinks)
							where request.Id == headRequestId || (request.ParentId == headRequestId && (request.Status == "Approved" || request.Status == "Denied"))
							select request).AsEnumerable()
						select new DecryptedChildRequestData
						{
							Id = t.Id,
							AccountId = t.AccountId,
							UserId = t.UserId,
							UserEmail = t.UsersEncrypted.Decrypted(t.AccountId).Email,
							UserFirstName = t.UsersEncrypted.Decrypted(t.AccountId).FirstName,
							UserLastName = t.UsersEncrypted.Decrypted(t.AccountId).LastName,
							IsApproveActivity = t.IsApproveActivity,
							TimeEntryPoint = t.TimeEntryPoint
						}).ToList();
				}
				return result;
			});
			if (!childRequests.Any())
			{
				continue;
			}
			// One email is sent per account. The group's first row supplies the recipient, so the
			// group is skipped when that row has no email, even if later rows have one.
			foreach (IGrouping<int, DecryptedChildRequestData> accountGroup in (from x in childRequests
			group x by x.AccountId into grp
			select grp).ToList())
			{
				DecryptedChildRequestData firstRequest = accountGroup.First();
				string userEmail = firstRequest.UserEmail;
				if (string.IsNullOrEmpty(userEmail))
				{
					continue;
				}
				// The totals depend only on the head request, so every account group under the
				// same head shows the same before and after hours.
				var (totalHoursBefore, totalHoursAfter) = _hoursCalculationService.CalculateHoursRange(db, headRequest);
				DayEntryApprovalInfo dayEntry = new DayEntryApprovalInfo();
				foreach (DecryptedChildRequestData childRequest in accountGroup)
				{
					TimeEntryPointsEntity timeEntryPoint = childRequest.TimeEntryPoint;
					// Points of Type 1 are not listed. A null point still adds a line, with empty
					// customer, site, tickets and comment.
					if (timeEntryPoint?.Type == 1)
					{
						continue;
					}
					// Type 0 links give the tickets and the first Type 1 link gives the customer
					// id. For example, links (0,12), (0,15) and (1,7) give Tickets "12, 15" and
					// customer 7.
					List<string> tickets = ((timeEntryPoint != null) ? (from x in timeEntryPoint.TimeEntryLinks
					where x.Type == 0
					select x.Value.ToString()).ToList() : null);
					int? customerId = ((timeEntryPoint == null) ? null : (from x in timeEntryPoint.TimeEntryLinks
					where x.Type == 1
					select x.Value).FirstOrDefault());
					string companyName = string.Empty;
					if (customerId.HasValue)
					{
						UsersDecryptedEntity usersDecryptedEntity = db.OpenCryptoKey(() => db.UsersDecrypted.AsNoTracking().FirstOrDefault(x => x.Id == customerId));
						if (usersDecryptedEntity != null)
						{
							// The customer label falls back from CompanyName to Username, then
							// FullName, then empty. For example, an empty CompanyName with
							// Username "acme" gives "acme".
							companyName = (string.IsNullOrEmpty(usersDecryptedEntity.CompanyName) ? (string.IsNullOrEmpty(usersDecryptedEntity.Username) ? (string.IsNullOrEmpty(usersDecryptedEntity.FullName) ? string.Empty : usersDecryptedEntity.FullName) : usersDecryptedEntity.Username) : usersDecryptedEntity.CompanyName);
						}
					}
					dayEntry.CheckIns.Add(new CheckInEntryInfo
					{
						TimeForApproval = GetHoursFormatted(timeEntryPoint?.TimeEntry, timeEntryPoint?.Date),
						Customer = companyName,
						Site = ((TimeEntrySite?)timeEntryPoint?.Site)?.ToString() ?? string.Empty,
						Tickets = ((tickets != null && tickets.Any()) ? string.Join(", ", tickets) : string.Empty),
						Reason = companyName,
						Comment = (timeEntryPoint?.Comment ?? string.Empty)
					});
				}
				// Trim drops the joining space when either part of the name is empty.
				string userFullName = (firstRequest.UserFirstName + " " + firstRequest.UserLastName).Trim();
				// The hour totals use the format 0.#, so 7.0 shows as 7, 7.5 shows as 7.5, and
				// null shows as 0. IsApproved is true only when the head's Status is exactly
				// Approved.
				ApprovalNotificationLetter letter = new ApprovalNotificationLetter
				{
					User = new UserInfo
					{
						FirstName = firstRequest.UserFirstName
					},
					RequestUser = new ApprovalRequestUserInfo
					{
						FullName = userFullName,
						Email = userEmail,
						DateForApproval = headRequest.CreatedAt.ToString("M/dd/yyyy"),
						OriginalTotalHours = (totalHoursBefore?.ToString("0.#") ?? "0"),
						NewTotalHours = (totalHoursAfter?.ToString("0.#") ?? "0"),
						LinkToApproveTime = $"{GetPortalUrl()}/checkin/current?id={headRequestId}"
					},
					DayEntry = dayEntry,
					IsApproved = (headRequest.Status == "Approved")
				};
				// The template values come from the letter, and the message goes at high priority
				// to the first row's email.
				var templateValues = letter.GetTemplateHashtable(pjc, pjd);
				SendMessage(templateValues, mailTemplate.Subject, mailTemplate.HtmlBody, mailTemplate.From, userEmail, MailPriority.High);
			}
		}
	}
}
