using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// Definition-sync helpers: template detach / compare / adopt / their org lookups.
	public interface IUserRoleTemplateToolsService
	{
		/// <summary>
		/// Compares an organization role with its source template.
		/// </summary>
		UserRoleTemplateComparison GetUserRoleTemplateComparison(int itemId, int userRoleId);
		// Detach / compare / adopt / their org lookups.
		void DetachUserRoleFromTemplate(int itemId, int userRoleId);
		/// <summary>
		/// Links an existing organization role to the given template.
		/// </summary>
		void AdoptUserRoleTemplate(int itemId, int userRoleId, int templateId);
		UserRoleTemplateOrganization[] GetUserRoleTemplateOrganizations(int userId, int templateId);
		/// <summary>
		/// Organizations this user can target with a template push.
		/// </summary>
		UserRoleTemplateTargetOrganization[] GetUserRoleTemplateTargetOrganizations(int userId);
	}
}
