/*
 * Declares template push across service levels and organizations in two forms. The first is a
 * synchronous apply and preview that return UserRoleTemplateApplyResult. The second is a Start,
 * Run and status trio: Start returns a UserRoleTemplatePushStatus, Run takes a string pushId and
 * returns nothing, and status is read back by userId and pushId.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// Template push and the async progress flow: apply templates across selected
	// service levels and organizations, preview, start/run/status.
	public interface IUserRoleTemplatePushService
	{
		UserRoleTemplateApplyResult ApplyUserRoleTemplate(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false);
		/// <summary>
		/// allOrganizations has no default here, unlike on the apply and start calls, and there is
		/// no overwrite flag.
		/// </summary>
		UserRoleTemplateApplyResult PreviewUserRoleTemplatePush(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations);
		UserRoleTemplatePushStatus StartUserRoleTemplatePush(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false, bool preview = false);
		void RunUserRoleTemplatePush(string pushId, int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations, bool overwriteLocalChanges, bool preview);
		UserRoleTemplatePushStatus GetUserRoleTemplatePushStatus(int userId, string pushId);
	}
}
