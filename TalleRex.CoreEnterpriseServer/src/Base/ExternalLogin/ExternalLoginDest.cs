namespace TalleRex.CoreEnterpriseServer.Base.ExternalLogin
{
    /// <summary>
    /// Where a completed external login leads.
    /// </summary>
    public enum ExternalLoginDest
    {
        Portal = 0,
        WebDav = 1
    }

    /// <summary>
    /// Contract for an external identity provider used at sign-in.
    /// </summary>
    public interface IExternalLoginProvider
    {
        // ReSharper disable once UnusedParameter.Global
        void Challange(LoginPrompt? prompt);

        /// <summary>
        /// Checked before Challange to decide whether the user must act.
        /// </summary>
        bool IsInteractionRequired { get; }
        bool IsConsentRequired { get; }
        string GerExternalLoginIdentity();
        bool Enabled { get; }
        string GetLogOutUrl();
    }

    /// <summary>
    /// The values select which prompt the provider shows during Challange.
    /// </summary>
    public enum LoginPrompt
    {
        Login = 0,      //Prompt indicate Wa require login
        None = 1,       //No RequESt domain prompts the user for credentials and never shows any interactive UI.This is useful when you do not want to interrupt the user or when you have no user interface (UI).
        Consent = 2,      //Prompt indicate Wa require consent
        SelectAccount = 3      //Prompt indicate Wa require select account
    }
}
