/*
 * Builds the reply letter for a privileged access request. It carries the approval decision, the
 * comments and the names of shadow groups, Entra roles and Entra groups, all passed through
 * unchanged.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;


namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
	public class PrivilegedAccessRequestReplyLetterExtentions
	{
		public static PrivilegedAccessRequestReplyLetter GetModel(UserInfo user, string comments, bool isApproved, string[] shadowGroups, string[] entraRoles, string[] entraGroups)
		{
			return new PrivilegedAccessRequestReplyLetter
			{
				User = user,
				IsApproved = isApproved,
				Comments = comments,
				Groups = shadowGroups,
				EntraRoles = entraRoles,
				EntraGroups = entraGroups
			};
		}
	}

}
