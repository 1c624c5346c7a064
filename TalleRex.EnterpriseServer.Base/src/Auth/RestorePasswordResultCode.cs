/*
 * Outcomes of a password restore, numbered 0 to 10 in declared order, with Success as the default
 * 0.
 */
namespace TalleRex.EnterpriseServer.Base.Auth
{
    public enum RestorePasswordResultCode
    {
        Success,
        Used,
        Error,
        CodeExpired,
        InvalidRecaptcha,
        InvalidRestoreCode,
        CurrentPassword,
        DontMatchConstraints,
        NewPasswordPolicyError,
        NewPasswordPolicyHistoryError,
        NoPasswordPolicyToUse
    }
}
