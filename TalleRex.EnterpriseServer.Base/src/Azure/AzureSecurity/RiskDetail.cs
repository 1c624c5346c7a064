/*
 * Risk detail codes with explicit values 1 to 13.
 */
namespace TalleRex.EnterpriseServer.Base.Azure.AzureSecurity
{
    public enum RiskDetail
    {
        /// <summary>
        /// No member is 0, so a default RiskDetail is undefined: Enum.IsDefined rejects it and
        /// ToString prints "0".
        /// </summary>
        AdminGeneratedTemporaryPassword = 1,
        UserChangedPasswordOnPremises = 2,
        UserPerformedSecuredPasswordChange = 3,
        UserPerformedSecuredPasswordReset = 4,
        AdminConfirmedSigninSafe = 5,
        AiConfirmedSigninSafe = 6,
        UserPassedMFADrivenByRiskBasedPolicy = 7,
        AdminDismissedAllRiskForUser = 8,
        AdminConfirmedSigninCompromised = 9,
        Hidden = 10,
        AdminConfirmedUserCompromised = 11,
        UnknownFutureValue = 12,
        M365DAdminDismissedDetection = 13
    }
}
