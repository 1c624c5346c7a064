/*
 * Links an organization's User Role to a role template, and reports on those links. Each public
 * method opens its own database context, works only on UserRoles rows scoped by OrgItemId, and
 * logs through the task manager. Every failure passes through WriteError, and the exception it
 * returns is rethrown. The comparison and the listings read without tracking. They use the
 * template service to load templates visible through a provider and the resolver to judge copy
 * state. Detach and adopt run as named background tasks: each changes the three template columns
 * of one row and saves once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	/// <summary>
	/// The template maintenance tools: compare a tenant User Role with its template, detach it from
	/// its template and let it follow a template of its own choosing, list the organizations that
	/// hold a template and the organizations a provider can push templates to.
	/// </summary>
	internal sealed class UserRoleTemplateToolsService : IUserRoleTemplateToolsService
	{
		/// <summary>
		/// Injected collaborators. Apart from the ItemName set on the task manager, the class keeps
		/// no state of its own, so each call depends only on its arguments and what these services
		/// return.
		/// </summary>
		private readonly IDbContextFactory dbContextFactory;
		private readonly ITaskManager taskManager;
		private readonly UserRoleStore store;
		private readonly UserRoleTemplateService templates;
		private readonly UserRoleTemplateResolver resolver;

		public UserRoleTemplateToolsService(IDbContextFactory dbContextFactory, ITaskManager taskManager,
			UserRoleStore store, UserRoleTemplateService templates, UserRoleTemplateResolver resolver)
		{
			this.dbContextFactory = dbContextFactory;
			this.taskManager = taskManager;
			this.store = store;
			this.templates = templates;
			this.resolver = resolver;
		}

		/// <summary>
		/// Compares the tenant User Role with its template resolved for the organization: the
		/// comparison rows, how many of them differ, whether the copy matches the template and
		/// whether it has local changes.
		/// </summary>
		public UserRoleTemplateComparison GetUserRoleTemplateComparison(int itemId, int userRoleId)
		{
			try
			{
				using (EnterpriseServerContext entities = dbContextFactory.Create())
				{
					// The filter matches both the role id and the organization, so an id that
					// belongs to another organization gives ERROR_ROLE_NOT_FOUND. Only the name
					// and the template columns are projected here.
					var userRole = entities.UserRoles.AsNoTracking()
						.Where(r => r.Id == userRoleId && r.OrgItemId == itemId)
						.Select(r => new { r.Name, r.TemplateId, r.TemplateAppliedDate, r.TemplateAppliedHash })
						.FirstOrDefault()
						?? throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ROLE_NOT_FOUND);

					// ItemName is set before the template checks, so the warning and the error
					// logged below already carry the role name.
					taskManager.ItemName = userRole.Name;
					if (userRole.TemplateId == null)
						throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ROLE_NO_GLOBAL_TEMPLATE);
					int templateId = userRole.TemplateId.Value;
					taskManager.WriteParameter("templateId", templateId);

					// The template is looked up through the organization's provider. A missing
					// provider and a template that provider cannot load both end in
					// ERROR_ROLE_TEMPLATE_NOT_VISIBLE.
					int? providerId = templates.GetOrgProviderUserId(itemId);
					UserRoleTemplate template = providerId == null ? null
						: templates.LoadTemplates(providerId.Value, false, templateId).FirstOrDefault();
					if (template == null)
					{
						taskManager.WriteWarning($"User Role {userRoleId} of organization {itemId} points at template " +
							$"{templateId}, which is not in the organization's provider chain");
						throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ROLE_TEMPLATE_NOT_VISIBLE);
					}

					// The full definition comes from the store, apart from the light projection
					// above. Both lookups use the same id and organization.
					UserRoleDefinition existing = store.LoadRoles(itemId, new[] { userRoleId }).FirstOrDefault()
						?? throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ROLE_NOT_FOUND);

					// The organization-resolved view of the template is computed once. It is
					// passed to both Compare and GetCopyState, so the rows and MatchesTemplate are
					// judged against the same resolution.
					UserRoleDefinition view = resolver.ResolveForOrganization(template.Role, itemId, new List<string>(), null);
					// Offer names are read from the database. The name lambda below maps each
					// offer id to its base with OfferBase and falls back to the raw id when no
					// name is found.
					var offers = UserRolesShared.GetLicenseOfferNames(entities);
					List<UserRoleComparisonRow> rows = UserRoleDefinitionDiff.Compare(template.Role, view, existing,
						offerId => offers.GetValueOrDefault(UserRoleRequirements.OfferBase(offerId)) ?? offerId);

					var comparison = new UserRoleTemplateComparison
					{
						UserRoleId = userRoleId,
						UserRoleName = existing.Name,
						TemplateId = templateId,
						TemplateName = template.Role.Name,
						TemplateAppliedDate = userRole.TemplateAppliedDate,
						MatchesTemplate = resolver.GetCopyState(template.Role, existing, itemId, null, view) == UserRoleTemplateCopyState.Matches,
						HasLocalChanges = UserRoleTemplateRules.HasLocalChanges(existing, userRole.TemplateAppliedHash),
						DifferencesCount = rows.Count(UserRoleDefinitionDiff.IsDifference),
						Rows = rows
					};

					taskManager.Write($"User Role '{existing.Name}' (Id={userRoleId}) of organization {itemId} compared " +
						$"with template '{template.Role.Name}' (Id={templateId}): " +
						$"{(comparison.MatchesTemplate ? "matches" : "differs")}, " +
						$"{comparison.DifferencesCount} difference(s) in {rows.Count} line(s), " +
						$"{rows.Count(r => r.Status == UserRoleComparisonStatus.NotFoundInTenant)} item(s) not found in the tenant, " +
						$"local changes {comparison.HasLocalChanges}");
					return comparison;
				}
			}
			catch (Exception ex)
			{
				// The message names the role and organization; whatever WriteError returns is what
				// the caller receives.
				throw taskManager.WriteError(ex,
					$"Comparing User Role {userRoleId} of organization {itemId} with its template failed");
			}
		}

		/// <summary>
		/// Detaches the tenant User Role from its template: clears the link, the application date and
		/// the fingerprint, so provider pushes no longer change it.
		/// </summary>
		public void DetachUserRoleFromTemplate(int itemId, int userRoleId)
		{
			// The background task is started before any lookup. The finally block disposes it on
			// the early return, on success and on failure alike.
			RunningBackgroundTask task = taskManager.StartTask("USER_ROLES",
				"DETACH_USER_ROLE_FROM_TEMPLATE", itemId,
				new List<Base.Tasks.BackgroundTaskParameter> { new Base.Tasks.BackgroundTaskParameter("userRoleId", userRoleId) });
			try
			{
				using (EnterpriseServerContext entities = dbContextFactory.Create())
				{
					// This query is tracked, not AsNoTracking, because the row is changed and
					// saved through the same context.
					UserRolesEntity userRole = entities.UserRoles.FirstOrDefault(r => r.Id == userRoleId && r.OrgItemId == itemId)
						?? throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ROLE_NOT_FOUND);
					taskManager.ItemName = userRole.Name;

					// A role with no template is not an error: the call logs and returns, so
					// repeating a detach leaves the row as it was.
					if (userRole.TemplateId == null)
					{
						taskManager.Write($"User Role '{userRole.Name}' (Id={userRoleId}) of organization {itemId} does not follow " +
							"a template - nothing to detach");
						return;
					}

					// The template id and application date are copied before they are cleared,
					// because the message written after the save still needs them.
					int templateId = userRole.TemplateId.Value;
					DateTime? appliedDate = userRole.TemplateAppliedDate;
					taskManager.WriteParameter("templateId", templateId);
					// The template name is looked up among rows with no organization. If none is
					// found the name is null and is printed as "(deleted)"; the detach still goes
					// ahead.
					string templateName = entities.UserRoles.AsNoTracking()
						.Where(r => r.Id == templateId && r.OrgItemId == null)
						.Select(r => r.Name)
						.FirstOrDefault();

					// All three template columns are cleared together and written in a single
					// SaveChanges.
					userRole.TemplateId = null;
					userRole.TemplateAppliedDate = null;
					userRole.TemplateAppliedHash = null;
					entities.SaveChanges();

					// The stored date is marked as UTC before conversion, which matches the UtcNow
					// written by adoption. Without SpecifyKind, ToLocalTime would treat an
					// Unspecified value as local time and skip the conversion.
					DateTime? appliedDateLocal = appliedDate.HasValue
						? DateTime.SpecifyKind(appliedDate.Value, DateTimeKind.Utc).ToLocalTime()
						: (DateTime?)null;
					taskManager.Write($"User Role '{userRole.Name}' (Id={userRoleId}) of organization {itemId} no longer follows template " +
						$"'{templateName ?? "(deleted)"}' (Id={templateId}, last applied {UserRolesShared.FormatDate(appliedDateLocal)}); " +
						"provider pushes will not change it any more");
				}
			}
			catch (Exception ex)
			{
				throw taskManager.WriteError(ex,
					$"Detaching User Role {userRoleId} of organization {itemId} from its template failed");
			}
			finally
			{
				task?.Dispose();
			}
		}

		/// <summary>
		/// Sets the tenant User Role to follow a self-service template. The application date is
		/// the adoption date and no fingerprint is stored: the next push treats the role as having
		/// local changes, which is deliberate.
		/// </summary>
		public void AdoptUserRoleTemplate(int itemId, int userRoleId, int templateId)
		{
			// Both ids are recorded as task parameters, so the task log shows the requested
			// template even if the call fails.
			RunningBackgroundTask task = taskManager.StartTask("USER_ROLES",
				"ADOPT_USER_ROLE_TEMPLATE", itemId,
				new List<Base.Tasks.BackgroundTaskParameter>
				{
					new Base.Tasks.BackgroundTaskParameter("userRoleId", userRoleId),
					new Base.Tasks.BackgroundTaskParameter("templateId", templateId)
				});
			try
			{
				using (EnterpriseServerContext entities = dbContextFactory.Create())
				{
					UserRolesEntity userRole = entities.UserRoles.FirstOrDefault(r => r.Id == userRoleId && r.OrgItemId == itemId)
						?? throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ROLE_NOT_FOUND);
					taskManager.ItemName = userRole.Name;

					// Adoption never replaces an existing link. A role that follows a template
					// must go through DetachUserRoleFromTemplate first, or it gets
					// ERROR_ROLE_TEMPLATE_STILL_FOLLOWED.
					if (userRole.TemplateId != null)
					{
						taskManager.WriteWarning($"User Role '{userRole.Name}' (Id={userRoleId}) of organization {itemId} already follows " +
							$"template {userRole.TemplateId} - it must be detached first");
						throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ROLE_TEMPLATE_STILL_FOLLOWED);
					}

					// Any check the template service makes here runs before the row is touched.
					// The returned template supplies the name used in the log message.
					UserRoleTemplate template = templates.DemandSelfServiceTemplate(itemId, templateId);

					userRole.TemplateId = templateId;
					userRole.TemplateAppliedDate = DateTime.UtcNow;
					userRole.TemplateAppliedHash = null;
					try
					{
						entities.SaveChanges();
					}
					catch (DbUpdateException ex) when (UserRolesShared.MapDuplicateKey(ex) != null)
					{
						taskManager.WriteWarning(ex, $"User Role {userRoleId} of organization {itemId} could not follow " +
							$"template {templateId}: duplicate key");
						throw UserRolesShared.MapDuplicateKey(ex);
					}

					taskManager.Write($"User Role '{userRole.Name}' (Id={userRoleId}) of organization {itemId} now follows template " +
						$"'{template.Role.Name}' (Id={templateId}); " +
						"the next provider push treats it as having local changes until it is overwritten explicitly");
				}
			}
			catch (Exception ex)
			{
				throw taskManager.WriteError(ex,
					$"Making User Role {userRoleId} of organization {itemId} follow template {templateId} failed");
			}
			finally
			{
				task?.Dispose();
			}
		}

		/// <summary>
		/// The organizations that hold template copies: one row per organization copy, with its copy
		/// state, the date it last received the template, the local-changes flag and how many of its
		/// users carry it and have issues.
		/// </summary>
		public UserRoleTemplateOrganization[] GetUserRoleTemplateOrganizations(int userId, int templateId)
		{
			try
			{
				taskManager.WriteParameter("userId", userId);
				taskManager.WriteParameter("templateId", templateId);

				// The template must be loadable for this user; otherwise the call fails with
				// ERROR_ROLE_TEMPLATE_NOT_FOUND before anything else is read.
				UserRoleTemplate template = templates.LoadTemplates(userId, false, templateId).FirstOrDefault()
					?? throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ROLE_TEMPLATE_NOT_FOUND);
				taskManager.ItemName = template.Role.Name;

				Dictionary<int, TalleRex.Providers.Base.HostedSolution.Organization> providerOrganizations =
					templates.GetProviderOrganizations(userId);
				// Visible organizations are the keys of the provider's organization map. When
				// there are none, an empty array is returned without opening a context.
				List<int> visibleIds = providerOrganizations.Keys.ToList();
				if (visibleIds.Count == 0)
				{
					taskManager.Write($"Provider {userId} has no organizations - template '{template.Role.Name}' " +
						$"(Id={templateId}) has no copies to list");
					return Array.Empty<UserRoleTemplateOrganization>();
				}

				using (EnterpriseServerContext entities = dbContextFactory.Create())
				{
					// Copies are the rows that carry this TemplateId and an organization among the
					// visible ids. The split query loads the five child collections that
					// ToUserRoleDefinition needs.
					List<UserRolesEntity> copies = entities.UserRoles.AsNoTracking()
						.AsSplitQuery()
						.Include(r => r.UserRoleGroups)
						.Include(r => r.UserRoleDLists)
						.Include(r => r.UserRoleMicrosoft365Groups)
						.Include(r => r.UserRoleShareFolders)
						.Include(r => r.UserRoleLicenses)
						.Where(r => r.TemplateId == templateId && r.OrgItemId != null && visibleIds.Contains(r.OrgItemId.Value))
						.ToList();

					// User counts are keyed by role id. A copy absent from the dictionary gets
					// GetValueOrDefault's (0, 0).
					Dictionary<int, (int users, int withIssues)> userStats =
						UserRolesShared.GetAssignedUserStatistics(entities, copies.Select(c => c.Id).ToList());

					var result = new List<UserRoleTemplateOrganization>();
					foreach (UserRolesEntity copy in copies)
					{
						// OrgItemId is non-null because of the query filter. It is also one of the
						// visible ids, so the providerOrganizations indexer below finds it.
						int orgItemId = copy.OrgItemId.Value;
						UserRoleDefinition definition = EsMapper.ToUserRoleDefinition(copy);
						(int users, int withIssues) = userStats.GetValueOrDefault(copy.Id);
						result.Add(new UserRoleTemplateOrganization
						{
							OrgItemId = orgItemId,
							OrganizationName = providerOrganizations[orgItemId].Name,
							UserRoleId = copy.Id,
							UserRoleName = copy.Name,
							TemplateAppliedDate = copy.TemplateAppliedDate,
							State = resolver.GetCopyState(template.Role, definition, orgItemId),
							HasLocalChanges = UserRoleTemplateRules.HasLocalChanges(definition, copy.TemplateAppliedHash),
							AssignedUsersCount = users,
							UsersWithIssuesCount = withIssues
						});
					}

					// Rows sort by organization name ignoring case, then by id when names tie. For
					// example, "acme" with id 7 and "Acme" with id 3 come out as 3 then 7.
					result = result.OrderBy(o => o.OrganizationName, StringComparer.OrdinalIgnoreCase).ThenBy(o => o.OrgItemId).ToList();

					// result.Count counts the copy rows found, which can be fewer than the
					// provider's visible organizations.
					taskManager.Write($"Template '{template.Role.Name}' (Id={templateId}) is held by {result.Count} of " +
						$"{visibleIds.Count} organization(s) of provider {userId}: {result.Count(o => o.State == UserRoleTemplateCopyState.Matches)} match, " +
						$"{result.Count(o => o.State == UserRoleTemplateCopyState.Changed)} changed, " +
						$"{result.Count(o => o.State == UserRoleTemplateCopyState.Unknown)} unknown, " +
						$"{result.Count(o => o.HasLocalChanges)} with local changes");
					return result.ToArray();
				}
			}
			catch (Exception ex)
			{
				throw taskManager.WriteError(ex,
					$"Listing the organizations that hold User Role template {templateId} for provider {userId} failed");
			}
		}

		/// <summary>
		/// The organizations a provider may push User Role templates to.
		/// </summary>
		public UserRoleTemplateTargetOrganization[] GetUserRoleTemplateTargetOrganizations(int userId)
		{
			try
			{
				taskManager.WriteParameter("userId", userId);
				// The template-user check runs before the organizations are read. A rejection goes
				// through WriteError like any other failure.
				UserRolesShared.DemandTemplateUser(userId);

				// The targets are every organization of the provider, not filtered by any
				// template, and are sorted the same way as the holder list.
				var result = templates.GetProviderOrganizations(userId).Values
					.Select(o => new UserRoleTemplateTargetOrganization { OrgItemId = o.Id, Name = o.Name })
					.OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase).ThenBy(o => o.OrgItemId)
					.ToArray();

				taskManager.Write($"Provider {userId} can push User Role templates to {result.Length} organization(s)");
				return result;
			}
			catch (Exception ex)
			{
				throw taskManager.WriteError(ex,
					$"Listing the organizations provider {userId} can push User Role templates to failed");
			}
		}
	}
}
