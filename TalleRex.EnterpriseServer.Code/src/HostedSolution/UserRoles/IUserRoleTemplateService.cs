using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// Template management and the self-service marketplace: template CRUD/delete,
	// the per-org self-service template list and its org-scoped resolve.
	public interface IUserRoleTemplateService
	{
		// Technology-neutral user-role templates.
		UserRoleTemplate[] GetUserRoleTemplates(int userId);
		/// <summary>
		/// Templates are keyed by userId, not by organization item id.
		/// </summary>
		UserRoleTemplate GetUserRoleTemplate(int userId, int templateId);
		int AddOrUpdateUserRoleTemplate(int userId, UserRoleDefinition template);
		void RemoveUserRoleTemplate(int userId, int templateId);
		/// <summary>
		/// Returns the number of templates deleted for this user.
		/// </summary>
		int DeleteProviderUserRoleTemplates(int userId);
		// Self-service marketplace for a managed organization.
		UserRoleDefinition[] GetSelfServiceTemplatesForOrg(int itemId);
		// Org-scoped resolve for the self-service adopt flow.
		UserRoleTemplateResolveResult ResolveSelfServiceTemplateForOrg(int itemId, int templateId);
	}
}
