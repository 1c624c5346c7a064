/*
 * Bundles the eight email-security services and the guarded-action context used by triage actions.
 * Each one arrives through the constructor and is exposed unchanged through a read-only property,
 * so a single injected object carries the whole set.
 */
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
  public sealed class EmailTriageActionServices : IEmailTriageActionServices
  {
    /// <summary>
    /// Arguments are stored without checks, so a null service surfaces only when its property is
    /// read.
    /// </summary>
    public EmailTriageActionServices(
      IQuarantineActionService quarantine,
      ITenantAllowBlockListService allowBlockList,
      IEmailProtectionPolicyService policies,
      IMailAuditService mailAudit,
      ISpamExpertsTriageService spamExperts,
      IEmailSubmissionService submission,
      ICompromisedUserContainmentService containment,
      IGuardedActionContext actionContext)
    {
      Quarantine = quarantine;
      AllowBlockList = allowBlockList;
      Policies = policies;
      MailAudit = mailAudit;
      SpamExperts = spamExperts;
      Submission = submission;
      Containment = containment;
      ActionContext = actionContext;
    }

    /// <summary>
    /// The properties are get-only, so the set stays fixed for the object's lifetime.
    /// </summary>
    public IQuarantineActionService Quarantine { get; }
    public ITenantAllowBlockListService AllowBlockList { get; }
    public IEmailProtectionPolicyService Policies { get; }
    public IMailAuditService MailAudit { get; }
    public ISpamExpertsTriageService SpamExperts { get; }
    public IEmailSubmissionService Submission { get; }
    public ICompromisedUserContainmentService Containment { get; }
    public IGuardedActionContext ActionContext { get; }
  }
}
