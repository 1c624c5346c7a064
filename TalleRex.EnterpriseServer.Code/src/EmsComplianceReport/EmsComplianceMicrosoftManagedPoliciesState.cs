/*
 * Groups five conditional-access policy states, one for each policy this class names. Each state
 * is nullable, so null marks a policy whose state was never set. The Excel data class copies each
 * state into a NotFormatted enum paired with a text field.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport;
    
public class EmsComplianceMicrosoftManagedPoliciesState
{
    public EmsComplianceConditionaAccessPolicyState? BlockLegacyAuthenticationPolicyState { get; set; }
    public EmsComplianceConditionaAccessPolicyState? BlockDeviceCodeFlowPolicyState { get; set; }
    public EmsComplianceConditionaAccessPolicyState? MfaForAdminsAccessingMicrosoftAdminPortalsPolicyState { get; set; }
    public EmsComplianceConditionaAccessPolicyState? MfaForPerUserMultifactorAuthenticationUsersPolicyState { get; set; }
    public EmsComplianceConditionaAccessPolicyState? MfaAndReauthenticationForRiskySignInsPolicyState { get; set; }
}
