/*
 * How a user proves identity: Authenticator 1, Sms 2, VerifiedId 3; zero matches no member.
 */
namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    public enum UserVerificationMethod
    {
        Authenticator = 1,
        Sms           = 2,
        VerifiedId    = 3,
    }
}
