using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;

/// <summary>
/// Administration of the User Role templates: the provider-maintained own catalogue and the
/// read-only catalogue shared by the providers over the parent chain.
/// <para>
/// The checks that recur in each procedure - whose templates the procedure works with, whether
/// the overlay applies to the organization, whether the provider may grant a template - are
/// concentrated in this class, so every entry point asks the same question the same way and
/// gets the same answer.
/// </para>
/// </summary>
internal sealed class UserRoleTemplateService : IUserRoleTemplateService
{
	private readonly IDbContextFactory dbContextFactory;
	private readonly ITaskManager taskManager;

	// Deferred: ExchangeServerController and PackageController each reference the User Role
	// classes accepting them, so a direct dependency would recreate the cycle the deferral
	// breaks.
	private readonly Defer<IOrganizationController> organizationController;
	private readonly Defer<IExchangeServerController> exchangeServerController;
	private readonly Defer<IPackageController> packageController;

	private readonly UserRoleStore store;
	private readonly UserRoleTemplateResolver resolver;

	public UserRoleTemplateService(IDbContextFactory dbContextFactory, ITaskManager taskManager,
		Defer<IOrganizationController> organizationController,
		Defer<IExchangeServerController> exchangeServerController,
		Defer<IPackageController> packageController, UserRoleStore store, UserRoleTemplateResolver resolver)
	{
		this.dbContextFactory = dbContextFactory;
		this.taskManager = taskManager;
		this.organizationController = organizationController;
		this.exchangeServerController = exchangeServerController;
		this.packageController = packageController;
		this.store = store;
		this.resolver = resolver;
	}

	public UserRoleTemplate[] GetUserRoleTemplates(int userId) => LoadTemplates(userId, includeCounts: true);

	public UserRoleTemplate GetUserRoleTemplate(int userId, int templateId)
		=> LoadTemplates(userId, includeCounts: true, onlyTemplateId: templateId).FirstOrDefault();

	/// <summary>
	/// Loads the templates of the provider's ownership chain. With <paramref name="onlyTemplateId"/> only that one.
	/// </summary>
	internal UserRoleTemplate[] LoadTemplates(int userId, bool includeCounts, int? onlyTemplateId = null)
	{
		UserRolesShared.DemandTemplateUser(userId);

		// One lookup for all owners in the provider's chain: templates are found by OwnerUserId,
		// and the username shown per row is resolved from this list instead of per row.
		var owners = GetTemplateOwners(userId);
		var ownerIds = owners.Keys.ToList();

		using var db = dbContextFactory.Create();

		// Only catalogue entries (no organization) owned by someone in the chain; organization
		// copies and templates of providers outside the chain never reach the result.
		IQueryable<UserRolesEntity> query = UserRolesShared.WithSettings(db.UserRoles.AsNoTracking())
			.Where(r => r.OrgItemId == null && r.OwnerUserId != null && ownerIds.Contains(r.OwnerUserId.Value));

		if (onlyTemplateId.HasValue)
			query = query.Where(r => r.Id == onlyTemplateId.Value);

		var entities = query.OrderBy(r => r.Name).ToList();

		// The copies are counted once for all templates, and only in the organizations the
		// provider can see. When the provider's organizations cannot be listed, the counts are
		// left out rather than the templates (the guard below).
		var copyCounts = includeCounts
			? CountCopiesInVisibleOrganizations(db, userId, entities.Select(e => e.Id).ToList())
			: new Dictionary<int, int>();

		return entities.Select(e => new UserRoleTemplate
		{
			Role = EsMapper.ToUserRoleDefinition(e),
			OwnerUserId = e.OwnerUserId!.Value,
			OwnerUsername = owners[e.OwnerUserId!.Value],
			IsEditable = e.OwnerUserId == userId,
			OrganizationsCount = copyCounts.GetValueOrDefault(e.Id)
		}).ToArray();
	}

	/// <summary>
	/// Counts, per template id, the organizations in which a copy of that template exists (the
	/// masters are not counted). Only copies in the organizations of the provider's packages
	/// are counted.
	/// </summary>
	private Dictionary<int, int> CountCopiesInVisibleOrganizations(EnterpriseServerContext db, int userId,
		List<int> templateIds)
	{
		// Nothing to count; skips both the copy query and the package listing.
		if (templateIds.Count == 0)
			return new Dictionary<int, int>();

		// One query over the copies instead of one COUNT per template; the remaining
		// comparison - per organization - is against the candidate list below.
		var copies = db.UserRoles.AsNoTracking()
			.Where(r => r.TemplateId != null && r.OrgItemId != null && templateIds.Contains(r.TemplateId.Value))
			.Select(r => new { TemplateId = r.TemplateId!.Value, OrgItemId = r.OrgItemId!.Value })
			.ToList();

		// Without copies the provider's organizations are not listed at all, which saves the calls
		// to the other controllers.
		if (copies.Count == 0)
			return new Dictionary<int, int>();

		try
		{
			var visible = GetProviderOrganizations(userId).Keys.ToHashSet();

			// Copies in organizations outside the provider's packages are dropped, so a template
			// shared down the chain shows only the copies this provider can see. Each copy row
			// counts once, so two copies of one template in the same organization count twice.
			return copies
				.Where(c => visible.Contains(c.OrgItemId))
				.GroupBy(c => c.TemplateId)
				.ToDictionary(g => g.Key, g => g.Count());
		}
		catch (Exception ex)
		{
			// The counts are reference data: without them the templates are still displayed,
			// the count is missing.
			taskManager.WriteWarning(ex,
				$"The organizations of provider {userId} could not be listed; the template copy counts are left empty");
			return new Dictionary<int, int>();
		}
	}

	/// <summary>
	/// The organizations in the packages of the provider, by identifier.
	/// </summary>
	internal Dictionary<int, Organization> GetProviderOrganizations(int userId)
	{
		return packageController.Value.GetMyPackages(userId)
			.SelectMany(p => exchangeServerController.Value.GetExchangeOrganizations(p.PackageId, true))
			.GroupBy(o => o.Id).ToDictionary(g => g.Key, g => g.First());
	}

	public int AddOrUpdateUserRoleTemplate(int userId, UserRoleDefinition template)
	{
		ArgumentNullException.ThrowIfNull(template, nameof(template));

		using var task = taskManager.StartTask("USER_ROLES",
			template.Id > 0 ? "UPDATE_USER_ROLE_TEMPLATE" : "ADD_USER_ROLE_TEMPLATE");
		taskManager.ItemName = template.Name;

		try
		{
			UserRolesShared.DemandTemplateUser(userId);

			using var db = dbContextFactory.Create();

			// Changing another provider's template is not allowed: the procedure works only
			// with the provider's own templates (owner isolation).
			if (template.Id > 0)
			{
				// Only catalogue entries are considered: an organization copy with this Id yields
				// null and is reported as not found.
				var ownerId = db.UserRoles.AsNoTracking().Where(r => r.Id == template.Id && r.OrgItemId == null)
					.Select(r => r.OwnerUserId).FirstOrDefault();

				if (ownerId is null)
					throw BusinessErrorCodes.Exception(-5317);

				if (ownerId != userId)
					throw BusinessErrorCodes.Exception(-5313);
			}

			// Normalization and validation through the same procedure the regular User Role
			// save uses.
			UserRoleDefinitionRules.NormalizeAndValidate(template, isTemplate: true);
			// Set again because normalization may have changed the name.
			taskManager.ItemName = template.Name;

			taskManager.Write($"{(template.Id > 0 ? "Updating" : "Creating")} User Role template '{template.Name}' (Id={template.Id}) of provider {userId}");

			// Names are unique per provider only; the template's own Id is excluded so an update
			// may keep its name.
			UserRolesShared.EnsureUniqueName(db, itemId: null, ownerUserId: userId, roleId: template.Id, name: template.Name);

			// Before the update, for the change summary: after it the old definition is gone.
			var existing = template.Id > 0
				? LoadTemplates(userId, includeCounts: false, onlyTemplateId: template.Id).FirstOrDefault()?.Role
				: null;

			// The definition is made travel-safe; the self-service flag is carried over
			// next to it.
			var withoutFlag = UserRoleTemplateRules.ToTravelSafe(template);
			// Restores the flag on the travel-safe copy, so the saved entity carries the
			// self-service setting chosen by the caller.
			withoutFlag.AllowOrgSelfService = template.AllowOrgSelfService;

			UserRolesEntity entity;

			try
			{
				// The predicate repeats the owner condition, so the row found for an update is
				// always one the caller owns, even if ownership changed after the check above.
				entity = store.SaveRoleEntity(db, withoutFlag,
					r => r.Id == template.Id && r.OrgItemId == null && r.OwnerUserId == userId,
					e =>
					{
						// A catalogue entry: no organization, owned by the provider, no
						// template link of its own.
						e.OrgItemId = null;
						e.OwnerUserId = userId;
						e.TemplateId = null;
					});
			}
			catch (DbUpdateException ex) when (UserRolesShared.MapDuplicateKey(ex) is DataException dup)
			{
				// A race between the existence check above and the insert; the provider gets
				// the same answer as for the existing name.
				taskManager.WriteWarning(ex,
					$"User Role template '{template.Name}' could not be saved for provider {userId}: duplicate key");
				// Rethrows the mapped duplicate-name error; the outer catch still logs it as the
				// task error.
				throw dup;
			}

			taskManager.Write($"User Role template '{entity.Name}' saved (Id={entity.Id}, self-service {(entity.AllowOrgSelfService ? "on" : "off")})");
			store.LogDefinitionSummary(existing, withoutFlag, entity.Id);

			return entity.Id;
		}
		catch (Exception ex)
		{
			throw taskManager.WriteError(ex, $"Saving User Role template '{template.Name}' (Id={template.Id}) of provider {userId} failed");
		}
	}

	public void RemoveUserRoleTemplate(int userId, int templateId)
	{
		using var task = taskManager.StartTask("USER_ROLES", "DELETE_USER_ROLE_TEMPLATE");

		try
		{
			UserRolesShared.DemandTemplateUser(userId);

			using var db = dbContextFactory.Create();

			// Tracked (no AsNoTracking) because the entity is removed through this context.
			var entity = db.UserRoles.FirstOrDefault(r => r.Id == templateId && r.OrgItemId == null);

			// Deleting a non-existent template succeeds quietly; deleting another provider's
			// template is rejected (owner isolation).
			if (entity is null)
			{
				taskManager.Write($"User Role template {templateId} was not found - nothing to delete");
				return;
			}

			// A template with no owner is rejected here as well, since null never equals userId.
			if (entity.OwnerUserId != userId)
				throw BusinessErrorCodes.Exception(-5313);

			taskManager.ItemName = entity.Name;

			// Returns the copies whose link was cut; they stay in their organizations.
			var unlinked = UserRolesShared.UnlinkAndRemoveTemplate(db, entity);

			// The copies survive the deletion; only their link to the template is cut.
			taskManager.Write($"User Role template '{entity.Name}' (Id={templateId}) of provider {userId} deleted; {unlinked.Count} organization copy(ies) unlinked" +
				(unlinked.Count == 0 ? "" : $" in organization(s) {string.Join(", ", unlinked.Select(c => c.OrgItemId).Distinct().OrderBy(i => i))}"));
		}
		catch (Exception ex)
		{
			throw taskManager.WriteError(ex, $"Deleting User Role template {templateId} of provider {userId} failed");
		}
	}

	/// <summary>
	/// The provider deletion reference cleanup: removes the catalogue templates of the
	/// provider; the copies are unlinked, not deleted.
	/// </summary>
	public int DeleteProviderUserRoleTemplates(int userId)
	{
		using var task = taskManager.StartTask("USER_ROLES", "DELETE_PROVIDER_USER_ROLE_TEMPLATES");

		try
		{
			// No template-user demand here: this runs during provider deletion.
			using var db = dbContextFactory.Create();

			var templates = db.UserRoles
				.Where(r => r.OrgItemId == null && r.OwnerUserId == userId)
				.ToList();

			if (templates.Count == 0)
				return 0;

			foreach (var template in templates)
			{
				var unlinked = UserRolesShared.UnlinkAndRemoveTemplate(db, template);

				taskManager.Write($"User Role template '{template.Name}' (Id={template.Id}) of deleted provider {userId} removed; {unlinked.Count} organization copy(ies) unlinked" +
					(unlinked.Count == 0 ? "" : $" in organization(s) {string.Join(", ", unlinked.Select(c => c.OrgItemId).Distinct().OrderBy(i => i))}"));
			}

			return templates.Count;
		}
		catch (Exception ex)
		{
			throw taskManager.WriteError(ex, $"Deleting the User Role templates of deleted provider {userId} failed");
		}
	}

	public UserRoleDefinition[] GetSelfServiceTemplatesForOrg(int itemId)
	{
		// The same ownership chain the administrator procedures use.
		var candidates = GetSelfServiceTemplateCandidates(itemId);

		if (candidates.Length == 0)
			return Array.Empty<UserRoleDefinition>();

		// Organizations already holding a copy of a template are not offered it again; one copy
		// per template per organization.
		var held = GetHeldTemplateIds(itemId);

		// Freshest version: the templates are read from the database at the call, the
		// changes of the provider hierarchy are visible at once and need no cache
		// invalidation.
		return candidates
			.Where(t => !held.Contains(t.Role.Id))
			.Select(t => t.Role)
			.ToArray();
	}

	public UserRoleTemplateResolveResult ResolveSelfServiceTemplateForOrg(int itemId, int templateId)
	{
		try
		{
			var template = DemandSelfServiceTemplate(itemId, templateId);

			taskManager.ItemName = template.Role.Name;

			var leftOut = new List<string>();
			var resolved = resolver.ResolveForOrganization(template.Role, itemId, leftOut);

			// The copy starts as an own catalogue entry of the organization; the procedure
			// that saves it assigns its numbering like any other own catalogue entry.
			resolved.Id = 0;

			taskManager.Write($"Template '{template.Role.Name}' (Id={templateId}) resolved for organization {itemId}: " +
				$"{leftOut.Count} named item(s) left out");

			foreach (var item in leftOut)
				taskManager.Write($"  {item}");

			return new UserRoleTemplateResolveResult { Role = resolved, LeftOut = leftOut };
		}
		catch (Exception ex)
		{
			throw taskManager.WriteError(ex, $"Resolving template {templateId} for organization {itemId} failed");
		}
	}

	/// <summary>
	/// The templates offered for the organization: the templates of the provider chain of the
	/// organization with the self-service flag on.
	/// </summary>
	private UserRoleTemplate[] GetSelfServiceTemplateCandidates(int itemId)
	{
		// The offer follows the package owner's chain, not the calling user.
		var ownerId = GetOrgProviderUserId(itemId);

		if (ownerId is null)
			return Array.Empty<UserRoleTemplate>();

		// Counts are not needed for the offer, which also avoids listing the provider's
		// organizations.
		return LoadTemplates(ownerId.Value, includeCounts: false)
			.Where(t => t.Role.AllowOrgSelfService)
			.ToArray();
	}

	/// <summary>
	/// The templates from which the organization already has a user role. No tracking.
	/// </summary>
	private HashSet<int> GetHeldTemplateIds(int itemId)
	{
		using var db = dbContextFactory.Create();

		return db.UserRoles.AsNoTracking()
			.Where(r => r.OrgItemId == itemId && r.TemplateId != null)
			.Select(r => r.TemplateId!.Value)
			.ToHashSet();
	}

	/// <summary>
	/// Checks that <paramref name="templateId"/> is offered to the organization at all: it must
	/// be a template of the catalogue chain with the flag on, and the organization must not
	/// already hold a copy of it; otherwise the copy is rejected.
	/// </summary>
	/// <returns>The offered template entry.</returns>
	internal UserRoleTemplate DemandSelfServiceTemplate(int itemId, int templateId)
	{
		// The same chain and flag check as the offer list, so a template not listed cannot be
		// copied by passing its Id directly.
		var template = GetSelfServiceTemplateCandidates(itemId)
			.FirstOrDefault(t => t.Role.Id == templateId);

		if (template is null)
		{
			taskManager.WriteWarning($"Template {templateId} is not offered to organization {itemId} (not self-service or not in its provider chain)");
			throw BusinessErrorCodes.Exception(-5316);
		}

		// Rejects a second copy; the offer list hides such templates, but a direct call could
		// still ask for one.
		if (GetHeldTemplateIds(itemId).Contains(templateId))
		{
			taskManager.WriteWarning($"Organization {itemId} already has a User Role created from template {templateId}");
			throw BusinessErrorCodes.Exception(-5318);
		}

		return template;
	}

	/// <summary>
	/// The owner of the package of the organization: the provider whose template chain the
	/// administrator procedures and the self-service offer read. Null while the organization
	/// is deleted or has no owner User (orphaned).
	/// </summary>
	internal int? GetOrgProviderUserId(int itemId)
	{
		var organization = organizationController.Value.GetOrganization(itemId);

		if (organization is null)
			return null;

		var owner = packageController.Value.GetPackageOwner(organization.PackageId);

		// An owner with UserId zero or below is treated as no owner.
		return owner is { UserId: > 0 } ? owner.UserId : null;
	}

	/// <summary>
	/// Fills the template overlay info of the roles: the template name, and - against the
	/// template selected by the <see cref="UserRoleDefinition.TemplateId"/> reference - whether
	/// the local copy still matches it. The roles without a reference get no information at
	/// all; for an unknown or hidden template the match result is left unknown.
	/// </summary>
	internal void FillTemplateInfo(EnterpriseServerContext db, int itemId,
		IReadOnlyCollection<UserRoleDefinition> roles)
	{
		// Roles without a template reference are left untouched, including their TemplateName.
		var references = roles.Where(r => r.TemplateId.HasValue).ToList();

		if (references.Count == 0)
			return;

		var ownerId = GetOrgProviderUserId(itemId);

		// With no provider the chain cannot be read; the match results stay as they were.
		if (ownerId is null)
			return;

		var ownerIds = GetTemplateOwners(ownerId.Value).Keys.ToList();
		var templateIds = references.Select(r => r.TemplateId!.Value).Distinct().ToList();

		// The chain read: done once, the copy comparison then runs on this list only.
		var templates = UserRolesShared.WithSettings(db.UserRoles.AsNoTracking())
			.Where(r => templateIds.Contains(r.Id) && r.OrgItemId == null && r.OwnerUserId != null && ownerIds.Contains(r.OwnerUserId.Value))
			.ToList()
			.Select(e => EsMapper.ToUserRoleDefinition(e))
			.ToDictionary(t => t.Id);

		// One context for all roles.
		var context = new ComplianceContext { ItemId = itemId };

		foreach (var role in references)
		{
			if (!templates.TryGetValue(role.TemplateId!.Value, out var template))
			{
				// Hidden by ownership: no known match result.
				role.MatchesTemplate = null;
				continue;
			}

			role.TemplateName = template.Name;

			// Only Matches and Changed give a definite answer; any other state leaves the
			// result unknown.
			role.MatchesTemplate = resolver.GetCopyState(template, role, itemId, context) switch
			{
				UserRoleTemplateCopyState.Matches => true,
				UserRoleTemplateCopyState.Changed => false,
				_ => null
			};
		}
	}

	/// <summary>
	/// The ownership chain of a provider user, from the user itself up its OwnerID chain,
	/// stopping at a repeated user - the providers and the masters they may use.
	/// </summary>
	private Dictionary<int, string> GetTemplateOwners(int userId)
	{
		var owners = new Dictionary<int, string>();
		using var db = dbContextFactory.Create();

		int? current = userId;

		// Stops at an owner Id of zero or none, at a user not found, and at a user already
		// visited, so a cyclic OwnerID chain cannot loop forever. Example: 7 owned by 3, 3 by 7
		// gives owners {7, 3}.
		while (current is > 0 && !owners.ContainsKey(current.Value))
		{
			var id = current.Value;

			var owner = db.Users.AsNoTracking().Where(u => u.UserID == id)
				.Select(u => new { u.Username, u.OwnerID }).FirstOrDefault();

			if (owner is null)
				break;

			// A user without a username is shown by its Id, formatted culture-independently.
			owners[id] = owner.Username ?? id.ToString(CultureInfo.InvariantCulture);
			current = owner.OwnerID;
		}

		return owners;
	}
}
