/*
 * Declares the contract for an external sign-in provider. It starts a redirect challenge with an
 * optional prompt, reads error flags and the resolved identity from the callback, and gives a
 * logout address.
 */
namespace TalleRex.EnterpriseServer.Base.ExternalLogin
{
    public enum LoginPrompt
    {
        Login,
        None,
        Consent,
        SelectAccount
    }

    public interface IExternalLoginProvider
    {
        void Challange(LoginPrompt? prompt);
        bool IsInteractionRequired { get; }
        bool IsConsentRequired { get; }
        string GerExternalLoginIdentity();
        bool Enabled {  get; }

        string GetLogOutUrl();
    }
}
