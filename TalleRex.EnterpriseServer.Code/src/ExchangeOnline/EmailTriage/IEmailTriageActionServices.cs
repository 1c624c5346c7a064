/*
 * Aggregates seven triage services as get-only properties, plus an IGuardedActionContext of the
 * type their guarded methods take.
 */
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	public interface IEmailTriageActionServices
	{
		IQuarantineActionService Quarantine { get; }
		ITenantAllowBlockListService AllowBlockList { get; }
		IEmailProtectionPolicyService Policies { get; }
		IMailAuditService MailAudit { get; }
		ISpamExpertsTriageService SpamExperts { get; }
		IEmailSubmissionService Submission { get; }
		ICompromisedUserContainmentService Containment { get; }
		/// <summary>
		/// Most Submission, Containment, Quarantine and AllowBlockList methods take a context of
		/// this type. Policies and MailAudit methods do not.
		/// </summary>
		IGuardedActionContext ActionContext { get; }
	}
}
