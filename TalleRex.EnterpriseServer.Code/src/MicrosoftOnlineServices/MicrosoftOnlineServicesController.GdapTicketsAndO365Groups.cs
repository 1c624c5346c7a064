/*
 * Manages ConnectWise tickets tied to delegated admin (GDAP) relationships, and passes Office 365
 * group, guest member, service health and Intune app operations to a per-organization online
 * service. Ticket creation first looks in GdapTickets for a row with the relationship id and calls
 * ConnectWise only when none is stored, then saves the returned ticket id with the organization
 * item. Closing goes through every stored row and, when the customer tenant has an active,
 * non-expiring, policy-matching relationship, closes the ConnectWise ticket and deletes the row.
 * In testMode no ConnectWise calls or database writes happen, only log lines. Provider methods get
 * the service and organization settings from GetMicrosoftOnlineService, and Intune app methods
 * read and write IntuneApps, skipping soft-deleted rows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ServicesHealth;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Extensions;
using DelegatedAdminRelationship = TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.DelegatedAdminRelationship;
using TalleRex.Core.Server.Client;
using Task = System.Threading.Tasks.Task;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Extensions;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
	{
		// Helpers method
		private int CreateGdapTicket(DelegatedAdminRelationship adminRelationship, int itemId, string ticketComment, bool testMode)
		{
			using var db = _dbContextFactory.Create();

			// The relationship id is the lookup key, so repeated runs return the stored ticket id
			// instead of opening a second ticket for the same relationship.
			var gdapTicketFromDb = db.GdapTickets.FirstOrDefault(t => t.AdminRelationshipId.Equals(adminRelationship.Id));
			// Test mode creates nothing: the caller gets the stored ticket id, or 0 when no ticket
			// exists yet.
			if (testMode)
			{
				return gdapTicketFromDb?.Id ?? 0;
			}
			if (gdapTicketFromDb is not null)
			{
				return gdapTicketFromDb.Id;
			}

			var organization = _organizationController.Value.GetOrganization(itemId);
			var user = _userController.Value.GetUser(organization.UserId);
			// The ConnectWise company comes from the organization owner's user record; when it is
			// blank, a warning is logged and 0 is returned, with no ticket created or stored.
			if (string.IsNullOrWhiteSpace(user.ConnectWiseCompanyId))
			{
				_taskManager.WriteWarning($"Organization {organization.Name} has no ConnectWise Company Id");
				return 0;
			}

			var policySettings = _connectWisePolicy.GetSettings();
			// The summary is the comment followed by the relationship end date in short date
			// format ("d"); board, type, subtype, status, priority and budget hours all come from
			// the ConnectWise policy settings.
			var createTicketModel = new ConnectWiseApiCreateTicketModel
			{
				Summary = $"{ticketComment} {adminRelationship.EndDateTime:d}",
				InitialDescription = GetGdapTicketDescription(adminRelationship, ticketComment),
				CompanyIdentifier = user.ConnectWiseCompanyId,
				BoardName = policySettings.TicketExpiringGdapBoardName,
				TypeName = policySettings.TicketExpiringGdapTypeName,
				SubTypeName = policySettings.TicketExpiringGdapSubTypeName,
				StatusName = policySettings.TicketExpiringGdapStatusName,
				PriorityName = policySettings.TicketExpiringGdapPriorityName,
				BudgetHours = policySettings.TicketExpiringGdapBudgetHours
			};
			var ticketId = _connectWiseController.CreateTicket(createTicketModel);
			// The ConnectWise ticket id is stored as the row's Id, which CloseGdapTicket later
			// uses both to close the ticket and to find the row to delete.
			var gdapTicket = new GdapTicketsEntity
			{
				AdminRelationshipId = adminRelationship.Id,
				Id = ticketId,
				OrgItemId = itemId,
				CreatedTime = _clock.GetCurrentInstant().ToDateTimeOffset()
			};
			db.GdapTickets.Add(gdapTicket);
			db.SaveChanges();
			return ticketId;
		}

		/// <summary>
		/// Builds four "Key:value;" lines: customer display name, relationship display name, end
		/// date in short date format, and the comment.
		/// </summary>
		private static string GetGdapTicketDescription(DelegatedAdminRelationship adminRelationship, string ticketComment)
		{
			var sb = new StringBuilder();
			sb.AppendLine($"Organization:{adminRelationship.Customer.DisplayName};");
			sb.AppendLine($"AdminRelationship:{adminRelationship.DisplayName};");
			sb.AppendLine($"Date:{adminRelationship.EndDateTime:d};");
			sb.AppendLine($"Comment:{ticketComment};");
			return sb.ToString();
		}

		/// <summary>
		/// Polls the organization's relationships up to 13 times (i runs from 0 through maxAttempts
		/// inclusive), waiting EntraAccessGroupAddDelayMs between tries, until this id shows
		/// ApprovalPending; it then copies that status into relationship.Status. If the state never
		/// appears, the loop ends with Status unchanged and nothing is thrown.
		/// </summary>
		private void WaitApprovalPendingState(DelegatedAdminRelationship relationship, int itemId)
		{
			var maxAttempts = 12;
			for (var i = 0; i <= maxAttempts; i++)
			{
				var updatedRelationship = GetDelegatedAdminRelationshipsForOrg(itemId)
					.ToList()
					.Find(r => r.Id.EqualsCI(relationship.Id) &&
								r.StatusType == DelegatedAdminRelationshipStatus.ApprovalPending);
				if (updatedRelationship is null)
				{
					_taskManager.WriteWarning($"{relationship.Customer.DisplayName} |{relationship.DisplayName}| Relationship is not in Approval Pending state. Waiting...{i}");
					// Waiting on the task blocks the calling thread for the whole delay.
					Task.Run(async () =>
					{
						await Task.Delay(EntraAccessGroupAddDelayMs);
					}).Wait();
					continue;
				}
				relationship.Status = updatedRelationship.StatusType.ToString();
				break;
			}
		}

		/// <summary>
		/// True when any relationship has the tenant id (compared case-insensitively) and the given
		/// status and, when extraCheck is supplied, also passes it.
		/// </summary>
		private static bool IsExistsRelationshipWithStatusAnd(List<DelegatedAdminRelationship> adminRelationships, string customerTenantId, DelegatedAdminRelationshipStatus delegatedAdminRelationshipStatus, Func<DelegatedAdminRelationship, bool>? extraCheck = null)
		{
			return adminRelationships.Any(
				r =>
					r.Customer.TenantId.EqualsCI(customerTenantId) &&
					r.StatusType == delegatedAdminRelationshipStatus &&
					(extraCheck is null || extraCheck(r)));
		}

		/// <summary>
		/// Compares calendar dates only: with an end date on day 30 and daysBeforeExpiration 10,
		/// the result is true from day 20 onward. A relationship without an end date is never
		/// treated as expiring.
		/// </summary>
		private bool IsAdminRelationshipExpiring(DelegatedAdminRelationship adminRelationship, int daysBeforeExpiration)
		{
			if (adminRelationship.EndDateTime.HasValue)
			{
				DateTime expirationDate = adminRelationship.EndDateTime.Value.Date;
				return expirationDate.AddDays(-daysBeforeExpiration) <= DateTime.Today;
			}
			return false;
		}

		private void CloseCompletedGdapTickets(List<DelegatedAdminRelationship> adminRelationships, bool testMode, int daysBeforeExpiration)
		{
			using var db = _dbContextFactory.Create();
			foreach (var activeTicket in db.GdapTickets.ToList())
			{
				// Every stored ticket is checked, whatever relationship it was opened for.
				var org = _organizationController.Value.GetOrganizationO365Settings(activeTicket.OrgItemId);

				if (org.TenantId is null)
					continue;

				// Format "D" gives the hyphenated GUID form, which is then compared with
				// relationship tenant ids; rows whose organization has no tenant id are skipped
				// above.
				var customerTenantId = org.TenantId.Value.ToString("D");

				// The ticket is closed when any active, non-expiring, policy-matching relationship
				// exists for the tenant, and that relationship need not be the one the ticket was
				// opened for.
				if (IsExistsRelationshipWithStatusAnd(adminRelationships, customerTenantId, DelegatedAdminRelationshipStatus.Active,
						relationship => !IsAdminRelationshipExpiring(relationship, daysBeforeExpiration) && CheckPolicyMatchForAdminRelationship(relationship)))
				{
					CloseGdapTicket(adminRelationships, testMode, activeTicket, db);
				}
			}
		}

		private void CloseGdapTicket(List<DelegatedAdminRelationship> adminRelationships, bool testMode, GdapTicketsEntity activeTicket, EnterpriseServerContext db)
		{
			// The relationship is used only for log text; when it is not found, the names inside
			// ticketIdentifier are empty.
			var adminRelationship = adminRelationships.FirstOrDefault(
				r =>
					r.Id.EqualsCI(activeTicket.AdminRelationshipId));
			var ticketIdentifier = $"'{activeTicket.Id}/{adminRelationship?.DisplayName}/{adminRelationship?.Customer.DisplayName}'";
			try
			{
				if (!testMode)
				{
					// A ConnectWise failure whose text contains "Merged with parent ticket and
					// locked" only logs a warning, and the row is still deleted below. Any other
					// failure goes to the outer catch before the delete, so the row stays and is
					// checked again on a later run.
					try
					{
						CloseConnectWiseTicket(activeTicket.Id);
						_taskManager.Write($"Ticket was closed for GDAP {ticketIdentifier}");
					}
					catch (Exception e) when (e.ToString().Contains("Merged with parent ticket and locked"))
					{
						// Remove orphaned GDAP ticket from db. ConnectWise ticket was merged by the provider probably
						_taskManager.WriteWarning($"CW ticket {ticketIdentifier} is merged/locked, " +
													$"removing from DB: {e.Message}");
					}
				}
				else
				{
					_taskManager.Write($"Ticket will be closed for GDAP {ticketIdentifier}");
				}

				if (!testMode)
				{
					// The row is fetched again by Id in this context and removed.
					db.GdapTickets.Remove(db.GdapTickets.Find(activeTicket.Id));
					db.SaveChanges();
					_taskManager.Write($"Ticket was removed from DB for GDAP {ticketIdentifier}");
				}
				else
				{
					_taskManager.Write($"Ticket will be removed from DB for GDAP {ticketIdentifier}");
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown, so one failing ticket does not stop the loop
				// in CloseCompletedGdapTickets.
				_taskManager.WriteError(ex, $"CloseGdapExpirationTickets. {ticketIdentifier}");
			}
		}

		private void CloseConnectWiseTicket(int ticketId)
		{
			// When auto-close is off in the policy, this returns without contacting ConnectWise,
			// and the caller still deletes the database row.
			var settings = _connectWisePolicy.GetSettings();

			if (!settings.TicketExpiringGdapAutoCloseEnabled)
				return;

			// The async status update is waited on, which blocks until ConnectWise responds.
			Task.Run(async () =>
			{
				await _connectWiseController.UpdateTicketStatus(ticketId, settings.TicketExpiringAzureAppsAutoCloseStatusName);
			}).Wait();
		}

		// Provider methods
		public string CreateO365SecurityGroupIfNotExists(int itemId, string displayName, string description, string mailNickName)
		{
			// Returns an empty string when no service is available for the item.
			var result = string.Empty;
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings org, itemId);
			if (mos is not null)
			{
				result = mos.CreateO365SecurityGroupIfNotExists(org, displayName, description, mailNickName);
			}
			return result;
		}

		public void SetO365GroupUsers(int itemId, string groupName, IList<ExchangeAccount> members,
			int maxAttempts, int delayBetweenAttemptsInMs)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings org, itemId);
			if (mos is not null)
			{
				// The members are copied to an array and the call goes to RepeatingRunAttempts
				// with the caller's attempt count and delay.
				_microsoftOnlineServiceUtils.Value.RepeatingRunAttempts(maxAttempts, delayBetweenAttemptsInMs, () => mos.SetO365GroupUsers(org, groupName, members.ToArray(), false));
			}
		}

		public async Task SetO365GroupUsersAsync(int itemId, string groupName, IList<ExchangeAccount> members,
			int maxAttempts, int delayBetweenAttemptsInMs)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings org, itemId);
			if (mos is not null)
			{
				// Async counterpart of SetO365GroupUsers, using Utils.RepeatingRunAttemptsAsync.
				await Utils.RepeatingRunAttemptsAsync(maxAttempts, delayBetweenAttemptsInMs, () => mos.SetO365GroupUsersAsync(org, groupName, members.ToArray(), false));
			}
		}

		public void AddUserToMicrosoft365Group(int itemId, string groupId, string userPrincipalName)
		{
			OrganizationO365Settings org;
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out org, itemId);
			// Calls the service once, with no retry wrapper and no null check on mos.
			mos.AddUserToMicrosoft365Group(org, groupId, userPrincipalName);
		}

		public void AddUserToO365GroupMember(int itemId, string groupName, ExchangeAccount member, int maxAttempts, int delayBetweenAttemptsInMs)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings org, itemId);
			if (mos is not null)
			{
				_microsoftOnlineServiceUtils.Value.RepeatingRunAttempts(maxAttempts, delayBetweenAttemptsInMs, () => mos.AddUserToO365GroupMember(org, groupName, member));
			}
		}

		public void RemoveMemberFromO365Group(int itemId, string groupName, ExchangeAccount member)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings org, itemId);
			if (mos is not null)
			{
				mos.RemoveMemberFromO365Group(org, groupName, member);
			}
		}

		public IList<ExchangeAccount> GetO365GroupMembers(int itemId, string groupName)
		{
			// Returns null, not an empty list, when no service is found or when the service
			// returns null.
			List<ExchangeAccount> result = null;
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings org, itemId);
			if (mos is not null)
			{
				result = mos.GetO365GroupMembers(org, groupName)?.ToList();
			}
			return result;
		}

		public ExchangeAccount[] GetGuestUsersMembers(Organization org, OrganizationSecurityGroup securityGroup)
		{
			// Group members whose UPN matches a guest user (case-insensitively) are changed in
			// place to take the guest's type, email, object id and names. The result keeps every
			// member whose AccountType is GuestUser after that step, including any that already
			// had that type.
			var guestUsersInHostedOrganization = GetGroupMembers(org.Id, securityGroup.AzureObjectId);
			var guestUsers = _guestUsersController.Value.GetGuestUsers(org.Id);
			var result = guestUsersInHostedOrganization.Select(m =>
			{
				var exists = guestUsers.FirstOrDefault(g => g.UserPrincipalName.EqualsCI(m.UserPrincipalName));
				if (exists is not null)
				{
					m.AccountType = ExchangeAccountType.GuestUser;
					m.PrimaryEmailAddress = exists.EmailAddress;
					m.AzureObjectId = exists.ObjectId.ToString("D");
					m.DisplayName = exists.DisplayName;
					m.UserPrincipalName = exists.UserPrincipalName;
					m.AccountName = exists.DisplayName;
				}
				return m;
			}).Where(m => m.AccountType == ExchangeAccountType.GuestUser).ToArray();
			return result;
		}

		/// <summary>
		/// Same as the overload above, but uses the caller's guest list instead of fetching it for
		/// the organization.
		/// </summary>
		public ExchangeAccount[] GetGuestUsersMembers(Organization org, OrganizationSecurityGroup securityGroup, GuestUser[] guestUsers)
		{
			var guestUsersInHostedOrganization = GetGroupMembers(org.Id, securityGroup.AzureObjectId);
			var result = guestUsersInHostedOrganization.Select(m =>
			{
				var exists = guestUsers.FirstOrDefault(g => g.UserPrincipalName.EqualsCI(m.UserPrincipalName));
				if (exists is not null)
				{
					m.AccountType = ExchangeAccountType.GuestUser;
					m.PrimaryEmailAddress = exists.EmailAddress;
					m.AzureObjectId = exists.ObjectId.ToString("D");
					m.DisplayName = exists.DisplayName;
					m.UserPrincipalName = exists.UserPrincipalName;
					m.AccountName = exists.DisplayName;
				}
				return m;
			}).Where(m => m.AccountType == ExchangeAccountType.GuestUser).ToArray();
			return result;
		}

		public ServiceHealth[] GetHealthOverviews(int itemId)
		{
			OrganizationO365Settings org;
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out org, itemId);
			return mos.GetHealthOverviews(org);
		}

		public async Task<IntuneApp> GetIntuneApp(int? orgItemId, int id)
		{
			try
			{
				await using var db = _dbContextFactory.Create();

				// An app matches when it has the id, is not soft-deleted, and either no
				// organization filter is given, the app is global (OrgItemId null), or it belongs
				// to that organization. When nothing matches, a null entity is passed to
				// ToIntuneApp.
				var entity = await db.IntuneApps.AsNoTracking()
					.Where(a => a.Id == id)
					.Where(a => orgItemId == null || a.OrgItemId == null || a.OrgItemId == orgItemId)
					.Where(a => !a.IsDeleted)
					.FirstOrDefaultAsync();

				return entity.ToIntuneApp();
			}
			catch (Exception e)
			{
				// On failure a task is started only to log the context, and the exception returned
				// by WriteError is thrown.
				using var updateTaskItem = _taskManager.StartTask(MicrosoftOnlineServices, nameof(GetIntuneApp), id);
				_taskManager.Write($"Error occurred while getting app {id} (orgItemId: {orgItemId})");
				throw _taskManager.WriteError(e);
			}
		}

		public async Task<List<IntuneApp>> GetIntuneApps(int? orgItemId)
		{
			try
			{
				await using var db = _dbContextFactory.Create();

				// With a null orgItemId, every non-deleted app of every organization is returned.
				var query = db.IntuneApps.AsNoTracking()
					.Where(a => !a.IsDeleted);

				// If orgItemId is specified, return org-specific apps AND global apps (OrgItemId = null)
				if (orgItemId != null)
				{
					query = query.Where(a => a.OrgItemId == orgItemId || a.OrgItemId == null);
				}

				var entities = await query.ToListAsync();
				return entities.Select(e => e.ToIntuneApp()).ToList();
			}
			catch (Exception e)
			{
				using var updateTaskItem = _taskManager.StartTask(MicrosoftOnlineServices, nameof(GetIntuneApps));
				_taskManager.Write($"Error occurred while getting apps (orgItemId: {orgItemId})");
				throw _taskManager.WriteError(e);
			}
		}

		public async Task<int> CreateIntuneApp(IntuneApp app)
		{
			using var task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(global::TalleRex.Providers.Base.MicrosoftOnlineServices.IMicrosoftOnlineServices.CreateIntuneWinApp), app.Name);

			try
			{
				_taskManager.Write("Creating app: " + JsonConvert.SerializeObject(app));

				await using var db = _dbContextFactory.Create();

				// A name conflict found by FindIntuneAppNameConflict throws
				// InvalidOperationException before anything is added; the catch below logs it and
				// rethrows.
				var nameConflict = await FindIntuneAppNameConflict(
					db,
					app.Name,
					app.OrgItemId);
				if (nameConflict != null)
				{
					throw new InvalidOperationException(
						BuildNameConflictMessage(app, nameConflict));
				}

				_taskManager.Write("Add app " + app.Name + " to db");
				var dbApp = await db.IntuneApps.AddAsync(app.ToIntuneAppsEntity());

				await db.SaveChangesAsync();

				// Id is read from the tracked entity after SaveChangesAsync, so a key generated by
				// the store is available here.
				return dbApp.Entity.Id;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}
}
