namespace TalleRex.EnterpriseServer.Base.Auth
{
    /// <summary>
    /// Implicit numbering from 0; append new outcomes at the end so stored or transmitted numbers
    /// keep their meaning.
    /// </summary>
    public enum ExternalAuthResultCode
    {
        Success,
        NotAssociated,
        Redirect,
        /// <summary>
        /// Returned when more than one peer could take the sign-in and the user has to choose one.
        /// </summary>
        SelectPeer,
        // The names AuthController and WebDavAuthController give the same outcomes.
        Successful = Success,
        NotRegistered = NotAssociated,
        AccountNotFound = NotAssociated,
        NeedRedirection = Redirect,
        RedirectionRequired = Redirect,
        PeerSelectionRequired = SelectPeer
    }
}
